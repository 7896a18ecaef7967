// Replacement for Aspose.Email's Storage.Mbox (MboxrdStorageReader, MboxrdStorageWriter,
// MboxLoadOptions) with the members this program calls, over MimeKit. Files are in the mboxrd
// form: each message starts with a "From " line, and body lines that begin with ">*From " get
// one more '>' on writing and lose one on reading.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Aspose.Email.Storage.Mbox
{
    /// <summary>Options for reading an mbox file (none are needed).</summary>
    public class MboxLoadOptions
    {
    }

    /// <summary>
    /// Reads the messages of an mbox stream one by one. After ReadNextMessage the stream stands at
    /// the end of the message it returned (the start of the next "From " line, or the end of the
    /// file). On a seekable stream the reader keeps its own place, so a caller may move the
    /// stream between calls.
    /// </summary>
    public class MboxrdStorageReader : IDisposable
    {
        private readonly Stream stream;
        private long next;                                // where the next message starts
        private readonly byte[] buffer = new byte[65536]; // bytes read ahead of the current line
        private int bufferPos, bufferLen;
        private byte[] pending;                           // a "From " line given back

        public MboxrdStorageReader(Stream stream, MboxLoadOptions options)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
            next = stream.CanSeek ? stream.Position : 0;
        }

        /// <summary>The next message, or null at the end of the file.</summary>
        public MailMessage ReadNextMessage()
        {
            if (stream.CanSeek)
            {
                // The caller may have moved the stream since the last call: start again from our own place.
                stream.Position = next;
                bufferPos = bufferLen = 0;
                pending = null;
            }
            long position = next;
            var raw = new MemoryStream();
            bool started = false;

            while (true)
            {
                byte[] line = ReadLine();
                if (line == null) break;

                if (!started)
                {
                    position += line.Length;
                    if (IsBlank(line)) continue;
                    started = true;
                    if (StartsWithFrom(line, 0)) continue;   // the separator line itself
                }
                else if (StartsWithFrom(line, 0))
                {
                    // The next message begins here; this line stays unread.
                    pending = line;
                    break;
                }
                else
                {
                    position += line.Length;
                }

                int quotes = 0;
                while (quotes < line.Length && line[quotes] == (byte)'>') quotes++;
                if (quotes > 0 && StartsWithFrom(line, quotes))
                    raw.Write(line, 1, line.Length - 1);
                else
                    raw.Write(line, 0, line.Length);
            }

            next = position;
            if (stream.CanSeek)
            {
                // Leave the stream at the end of the message just read.
                stream.Position = position;
                bufferPos = bufferLen = 0;
                pending = null;
            }
            if (!started) return null;

            byte[] data = TrimSeparator(raw.ToArray());
            return MailMessage.Load(new MemoryStream(data));
        }

        public void Dispose() { }

        // One line with its line end, or null at the end of the stream.
        private byte[] ReadLine()
        {
            if (pending != null)
            {
                byte[] p = pending;
                pending = null;
                return p;
            }
            var line = new MemoryStream();
            while (true)
            {
                if (bufferPos >= bufferLen)
                {
                    bufferLen = Math.Max(0, stream.Read(buffer, 0, buffer.Length));
                    bufferPos = 0;
                    if (bufferLen == 0) return line.Length == 0 ? null : line.ToArray();
                }
                int end = Array.IndexOf(buffer, (byte)'\n', bufferPos, bufferLen - bufferPos);
                int stop = end < 0 ? bufferLen : end + 1;
                line.Write(buffer, bufferPos, stop - bufferPos);
                bufferPos = stop;
                if (end >= 0) return line.ToArray();
            }
        }

        private static bool IsBlank(byte[] line)
        {
            foreach (byte b in line)
                if (b != '\r' && b != '\n' && b != ' ' && b != '\t') return false;
            return true;
        }

        /// <summary>True when the bytes at offset begin with "From " (also used by the writer to quote such lines).</summary>
        internal static bool StartsWithFrom(byte[] line, int offset)
        {
            const string from = "From ";
            if (line.Length - offset < from.Length) return false;
            for (int i = 0; i < from.Length; i++)
                if (line[offset + i] != from[i]) return false;
            return true;
        }

        // The blank line that separates a message from the next belongs to the file, not the message.
        private static byte[] TrimSeparator(byte[] data)
        {
            int n = data.Length;
            if (n >= 2 && data[n - 1] == '\n' && data[n - 2] == '\n') n--;
            else if (n >= 4 && data[n - 1] == '\n' && data[n - 2] == '\r' && data[n - 3] == '\n') n -= 2;
            if (n == data.Length) return data;
            var trimmed = new byte[n];
            Array.Copy(data, trimmed, n);
            return trimmed;
        }
    }

    /// <summary>Writes messages into an mbox file (mboxrd form, LF line ends).</summary>
    public class MboxrdStorageWriter : IDisposable
    {
        private Stream stream;

        /// <param name="fileName">The mbox file.</param>
        /// <param name="append">True adds to an existing file; false starts a new, empty one.</param>
        public MboxrdStorageWriter(string fileName, bool append)
        {
            stream = new FileStream(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        /// <summary>Appends one message: its "From " line, its MIME text (quoted) and a blank line.</summary>
        public void WriteMessage(MailMessage message)
        {
            if (stream == null) throw new ObjectDisposedException(nameof(MboxrdStorageWriter));

            var options = MimeKit.FormatOptions.Default.Clone();
            options.NewLineFormat = MimeKit.NewLineFormat.Unix;
            byte[] mime;
            using (var ms = new MemoryStream())
            {
                MimeConversion.ToMime(message).WriteTo(options, ms);
                mime = ms.ToArray();
            }

            string sender = message.From != null && message.From.Address.Length > 0 ? message.From.Address : "MAILER-DAEMON";
            DateTime date = (message.Date == DateTime.MinValue ? DateTime.Now : message.Date);
            date = date.Kind == DateTimeKind.Utc ? date : date.ToUniversalTime();
            string fromLine = "From " + sender.Replace(' ', '_') + " " +
                date.ToString("ddd MMM ", CultureInfo.InvariantCulture) +
                date.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2) +
                date.ToString(" HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n";
            Write(Encoding.ASCII.GetBytes(fromLine));

            int start = 0;
            while (start < mime.Length)
            {
                int end = Array.IndexOf(mime, (byte)'\n', start);
                int length = (end < 0 ? mime.Length : end + 1) - start;
                int quotes = 0;
                while (quotes < length && mime[start + quotes] == '>') quotes++;
                if (MboxrdStorageReader.StartsWithFrom(mime, start + quotes)) stream.WriteByte((byte)'>');
                stream.Write(mime, start, length);
                start += length;
            }
            if (mime.Length > 0 && mime[mime.Length - 1] != '\n') stream.WriteByte((byte)'\n');
            stream.WriteByte((byte)'\n');
        }

        public void Dispose()
        {
            stream?.Dispose();
            stream = null;
        }

        private void Write(byte[] data) => stream.Write(data, 0, data.Length);
    }
}
