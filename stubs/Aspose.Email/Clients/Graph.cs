// Replacement for Aspose.Email's Clients.Graph (GraphClient, IGraphClient, FolderInfoCollection)
// with the members this program calls. COMPILE-LEVEL ONLY for now: GetClient throws
// NotSupportedException until it is written over Microsoft.Graph.
using System;
using System.Collections.Generic;

namespace Aspose.Email.Clients.Graph
{
    /// <summary>A Microsoft Graph mail client for one mailbox.</summary>
    public interface IGraphClient : IDisposable
    {
        /// <summary>The mailbox (user id or address) the client works on; empty for the signed-in user.</summary>
        string ResourceId { get; set; }

        /// <summary>The mailbox's top-level mail folders.</summary>
        FolderInfoCollection ListFolders();
    }

    public static class GraphClient
    {
        /// <summary>A client that takes its tokens from the provider. Not implemented yet.</summary>
        public static IGraphClient GetClient(ITokenProvider tokenProvider, string tenantId)
        {
            throw new NotSupportedException("The Graph client is not implemented yet in the Aspose.Email replacement.");
        }
    }

    public class GraphFolderInfo
    {
        public string ItemId { get; set; }

        public string DisplayName { get; set; }
    }

    public class FolderInfoCollection : List<GraphFolderInfo> { }
}
