// Shared by the program's Microsoft Graph clients and the Graph client replacement of Aspose.Email: builds the real
// Microsoft.Graph GraphServiceClient. Setting WELNELIX_GRAPH_URL (e.g. http://127.0.0.1:PORT/v1.0, the Graph stand-in
// server of stubs/GraphServer) gives the base address in place of the public service, and the token is sent there.
// Under Mono the package's default Windows HTTP handler (winhttp.dll) is missing, so the managed handler is used.
using System;
using System.Net.Http;
using Azure.Core;
using Microsoft.Graph;
using Microsoft.Graph.Authentication;

namespace StandIn
{
    public static class GraphEndpoint
    {
        public static GraphServiceClient Client(TokenCredential credential)
        {
            string baseUrl = Environment.GetEnvironmentVariable("WELNELIX_GRAPH_URL");
            HttpClient http = GraphClientFactory.Create(finalHandler: new HttpClientHandler());
            if (string.IsNullOrEmpty(baseUrl))
                return new GraphServiceClient(http, new AzureIdentityAuthenticationProvider(credential, null, null, true));
            var provider = new AzureIdentityAuthenticationProvider(credential, new[] { new Uri(baseUrl).Host }, null, true);
            return new GraphServiceClient(http, provider, baseUrl.TrimEnd('/'));
        }
    }
}
