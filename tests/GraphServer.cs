using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Microsoft.Graph;

namespace WelneLix.Tests
{
    /// <summary>
    /// Starts the Graph stand-in server (stubs/GraphServer/graph_server.py) on a free loopback port with the given
    /// users, points the program at it through WELNELIX_GRAPH_URL, and stops it when disposed.
    /// </summary>
    internal sealed class GraphServer : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// GetTempFileName creates the file empty. It is overwritten here and deleted in Dispose.
        /// </summary>
        private readonly string usersFile = Path.GetTempFileName();

        public GraphServer(string usersJson)
        {
            File.WriteAllText(usersFile, usersJson);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // This walks up from the test binaries until the script is found. Past the file system
            // root, GetDirectoryName yields null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "stubs", "GraphServer", "graph_server.py")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // Both paths are quoted so that spaces in them survive.
            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "GraphServer", "graph_server.py") + "\" --users \"" + usersFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(start);
            // This blocks until the server prints its first line, which is taken as its base URL.
            Environment.SetEnvironmentVariable("WELNELIX_GRAPH_URL", process.StandardOutput.ReadLine());
        }

        /// <summary>A Graph client with the application's token, to read back what the program wrote.</summary>
        public GraphServiceClient Reader() => StandIn.GraphEndpoint.Client(new Token(StandIn.SignIn.TokenFor(StandIn.SignIn.ApplicationUser)));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WELNELIX_GRAPH_URL", null);
            if (!process.HasExited)
                process.Kill();
            // Waiting for exit ensures the process is gone before its users file is deleted.
            process.WaitForExit();
            process.Dispose();
            File.Delete(usersFile);
        }

        internal sealed class Token : TokenCredential
        {
            private readonly string token;

            public Token(string token)
            {
                this.token = token;
            }

            /// <summary>
            /// The token never expires, so the client never asks for another.
            /// </summary>
            public override AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken) => new AccessToken(token, DateTimeOffset.MaxValue);

            public override ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, CancellationToken cancellationToken) => new ValueTask<AccessToken>(GetToken(requestContext, cancellationToken));
        }
    }
}
