using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace WelneLix.Tests
{
    /// <summary>
    /// The local IMAP server (imap/dovecot.sh) for a test class: started on free ports in a temporary folder, with
    /// WELNELIX_IMAP_REDIRECT sending the fixed provider hosts to its TLS port; stopped and removed afterwards.
    /// </summary>
    public sealed class ImapServer : IDisposable
    {
        public const string Redirect = "WELNELIX_IMAP_REDIRECT";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "welnelix-imap-" + Guid.NewGuid().ToString("N"));
        public readonly int SslPort;
        public readonly int PlainPort;

        public ImapServer()
        {
            var ssl = new TcpListener(IPAddress.Loopback, 0);
            var plain = new TcpListener(IPAddress.Loopback, 0);
            ssl.Start();
            plain.Start();
            SslPort = ((IPEndPoint)ssl.LocalEndpoint).Port;
            PlainPort = ((IPEndPoint)plain.LocalEndpoint).Port;
            ssl.Stop();
            plain.Stop();
            Environment.SetEnvironmentVariable(Redirect, Script("start", SslPort, PlainPort).Trim());
        }

        /// <summary>The full names of a user's folders, as dovecot lists them.</summary>
        public string[] Folders(string user) =>
            Run("doveadm", $"-c \"{Folder}/dovecot.conf\" mailbox list -u {user}").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(Redirect, null);
            Script("stop");
            Directory.Delete(Folder, true);
        }

        private string Script(string command, params int[] ports) =>
            Run("bash", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "imap", "dovecot.sh")}\" {command} \"{Folder}\" {string.Join(" ", ports)}");

        private static string Run(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + ": " + errors);
                return output;
            }
        }
    }
}
