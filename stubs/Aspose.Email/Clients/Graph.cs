// Replacement for Aspose.Email's Clients.Graph (GraphClient, IGraphClient, FolderInfoCollection) with the members this
// program calls, over the real Microsoft.Graph package: each request takes its token from the program's token provider,
// and the service's address follows setting WELNELIX_GRAPH_URL (StandIn.GraphEndpoint). The folders listed
// are Microsoft.Graph's own MailFolder objects.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Microsoft.Graph;
using Microsoft.Graph.Models;

namespace Aspose.Email.Clients.Graph
{
    /// <summary>A Microsoft Graph mail client for one mailbox.</summary>
    public interface IGraphClient
    {
        /// <summary>The mailbox (user id or address) the client works on; empty for the signed-in user.</summary>
        string ResourceId { get; set; }

        /// <summary>The mailbox's top-level mail folders.</summary>
        FolderInfoCollection ListFolders();
    }

    public static class GraphClient
    {
        /// <summary>A client that takes its tokens from the provider.</summary>
        public static IGraphClient GetClient(ITokenProvider tokenProvider, string tenantId)
        {
            return new ProviderGraphClient(tokenProvider);
        }

        private sealed class ProviderGraphClient : IGraphClient
        {
            private readonly GraphServiceClient service;

            public ProviderGraphClient(ITokenProvider tokenProvider)
            {
                service = StandIn.GraphEndpoint.Client(new ProviderCredential(tokenProvider));
            }

            public string ResourceId { get; set; }

            public FolderInfoCollection ListFolders()
            {
                MailFolderCollectionResponse page = string.IsNullOrEmpty(ResourceId)
                    ? service.Me.MailFolders.GetAsync().GetAwaiter().GetResult()
                    : service.Users[ResourceId].MailFolders.GetAsync().GetAwaiter().GetResult();
                var folders = new FolderInfoCollection();
                var iterator = PageIterator<MailFolder, MailFolderCollectionResponse>.CreatePageIterator(service, page, folder =>
                {
                    folders.Add(folder);
                    return true;
                });
                iterator.IterateAsync().GetAwaiter().GetResult();
                return folders;
            }
        }

        private sealed class ProviderCredential : TokenCredential
        {
            private readonly ITokenProvider provider;

            public ProviderCredential(ITokenProvider provider)
            {
                this.provider = provider;
            }

            public override AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken)
            {
                return new AccessToken(provider.GetAccessToken().Token, DateTimeOffset.MinValue);
            }

            public override ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, CancellationToken cancellationToken)
            {
                return new ValueTask<AccessToken>(GetToken(requestContext, cancellationToken));
            }
        }
    }

    public class FolderInfoCollection : List<MailFolder> { }
}
