// Stand-in for the desktop mail client that writes stores: it writes a small sample store for tries and tests.
// The store is a SQLite database file (extension .db) with this layout:
//   Containers (ContainerID, ParentID, AccountID, Label)  the folders; ParentID 0 marks an account's top container,
//                                                         whose Label is the account's address.
//   Messages   (MessageID, ContainerID, Subject, Received[, Body])  the items of each container.
//   Bodies     (MessageID, Body)                          only when the bodies are kept apart (the two-table layout;
//                                                         otherwise Messages has the Body column: one-table layout).
// Body holds an item's full text: the MIME source of a message, a vCard of a contact (Contacts folder), an iCalendar
// text of an appointment (Calendar folder); stored as plain text, or as bytes: gzip, zlib or Base64 of the UTF-8 text.
// To read a container: open the store with the program's OpenStore(path), list its items with
// "SELECT MessageID FROM Messages WHERE ContainerID = ? ORDER BY MessageID", and read each one with
// TryReadMessageByIds(connection, messageId, containerId, out content): content.Text is the item's text. The tree
// nodes of the containers keep their StoreDBContainersTable row (store path, account, container id) in Tag.
// The texts hold no "=" at a line end and no "=XX=XX" run (the attachment's length is a multiple of 3, so its Base64
// has no padding): BlobConverter takes such text for quoted-printable and unescapes it as a whole.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using MimeKit;

namespace StandIn
{
    public static class SampleStore
    {
        /// <summary>An item as written: its ids and its text before it was packed.</summary>
        public sealed class Item
        {
            public int MessageId;
            public int ContainerId;
            public string Subject;
            public DateTime? Received;
            public string Text;
        }

        /// <summary>
        /// Writes the sample store to path (replacing it): two accounts with nested folders, an empty
        /// folder, plain and HTML messages, one with an attachment, one with a non-ASCII subject and
        /// sender, contacts and an appointment. The bodies go in turn as plain text, gzip, zlib and
        /// Base64. Returns the items written.
        /// </summary>
        public static IList<Item> Write(string path, bool separateBodies = true)
        {
            var containers = new (int Id, int Parent, int Account, string Label)[]
            {
                (1, 0, 1, "alice@example.com"), (2, 1, 1, "Inbox"), (3, 2, 1, "Projects"), (4, 3, 1, "2024"),
                (5, 1, 1, "Sent Items"), (6, 1, 1, "Drafts"), (7, 1, 1, "Contacts"), (8, 1, 1, "Calendar"),
                (9, 0, 2, "bob@example.org"), (10, 9, 2, "Inbox"), (11, 9, 2, "Archive"), (12, 11, 2, "Old")
            };

            List<Item> items = new List<Item>
            {
                Mail(2, "Carol Smith <carol@example.com>", "Alice Jones <alice@example.com>", "Welcome to the team", new DateTime(2024, 3, 1, 9, 0, 0),
                    Text("plain", "Hello Alice,\r\n\r\nwelcome to the team. See you on Monday.\r\n\r\nCarol\r\n")),
                Mail(2, "Carol Smith <carol@example.com>", "Alice Jones <alice@example.com>", "Meeting agenda", new DateTime(2024, 3, 4, 14, 30, 0),
                    new Multipart("mixed")
                    {
                        new Multipart("alternative")
                        {
                            Text("plain", "Hello Alice,\r\n\r\nthe agenda is attached.\r\n"),
                            Text("html", "<html><body><p>Hello Alice,</p><p>the <b>agenda</b> is attached.</p></body></html>\r\n")
                        },
                        new MimePart("text", "plain")
                        {
                            Content = new MimeContent(new MemoryStream(Encoding.UTF8.GetBytes("1. Budget\r\n2. Timeline\r\n3. Questions?\r\n"))),
                            ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                            ContentTransferEncoding = ContentEncoding.Base64,
                            FileName = "agenda.txt"
                        }
                    }),
                Mail(3, "J\u00fcrgen M\u00fcller <juergen.mueller@example.de>", "Alice Jones <alice@example.com>", "Gr\u00fc\u00dfe aus M\u00fcnchen \u2013 Projektplan", new DateTime(2024, 3, 5, 8, 15, 0),
                    Text("plain", "Hallo Alice,\r\n\r\nanbei der Plan f\u00fcr die n\u00e4chste Woche.\r\n\r\nViele Gr\u00fc\u00dfe\r\nJ\u00fcrgen\r\n")),
                Mail(4, "Dave Brown <dave@example.com>", "Alice Jones <alice@example.com>", "Budget 2024", new DateTime(2024, 1, 15, 11, 0, 0),
                    Text("plain", "Alice,\r\n\r\nthe budget for 2024 is approved.\r\n\r\nDave\r\n")),
                Mail(5, "Alice Jones <alice@example.com>", "Carol Smith <carol@example.com>", "Re: Welcome to the team", new DateTime(2024, 3, 1, 10, 5, 0),
                    Text("plain", "Thank you, Carol!\r\n\r\nAlice\r\n")),
                Card(7, "Carol Smith", "Smith;Carol;;;", "carol@example.com", "+1 555 0100"),
                Card(7, "J\u00fcrgen M\u00fcller", "M\u00fcller;J\u00fcrgen;;;", "juergen.mueller@example.de", "+49 89 5550100"),
                new Item
                {
                    ContainerId = 8,
                    Subject = "Project meeting",
                    Text = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Sample mail client//EN\r\nBEGIN:VEVENT\r\n" +
                        "UID:meeting-1@example.com\r\nDTSTAMP:20240301T090000Z\r\nDTSTART:20240311T100000Z\r\nDTEND:20240311T110000Z\r\n" +
                        "SUMMARY:Project meeting\r\nLOCATION:Room 4\r\nDESCRIPTION:Plan for the next quarter\r\n" +
                        "ORGANIZER:mailto:alice@example.com\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n"
                },
                Mail(10, "Example News <news@example.net>", "Bob Miller <bob@example.org>", "Newsletter March", new DateTime(2024, 3, 2, 7, 0, 0),
                    Text("html", "<html><body><h1>News</h1><p>Spring is here.</p></body></html>\r\n")),
                Mail(12, "Alice Jones <alice@example.com>", "Bob Miller <bob@example.org>", "Old notes", new DateTime(2019, 6, 20, 16, 45, 0),
                    Text("plain", "Bob,\r\n\r\nhere are the old notes.\r\n")),
            };

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            if (File.Exists(path))
                File.Delete(path);

            using (SqliteConnection conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
            {
                conn.Open();
                Execute(conn, "CREATE TABLE Containers (ContainerID INTEGER PRIMARY KEY, ParentID INTEGER NOT NULL, AccountID INTEGER NOT NULL, Label TEXT NOT NULL)");
                Execute(conn, "CREATE TABLE Messages (MessageID INTEGER PRIMARY KEY, ContainerID INTEGER NOT NULL, Subject TEXT, Received TEXT" +
                    (separateBodies ? ")" : ", Body BLOB)"));
                if (separateBodies)
                    Execute(conn, "CREATE TABLE Bodies (MessageID INTEGER PRIMARY KEY, Body BLOB)");

                foreach (var c in containers)
                    Execute(conn, "INSERT INTO Containers VALUES (@p0, @p1, @p2, @p3)", c.Id, c.Parent, c.Account, c.Label);

                for (int i = 0; i < items.Count; i++)
                {
                    Item item = items[i];
                    item.MessageId = i + 1;
                    object body = Pack(item.Text, i % 4);
                    string received = item.Received?.ToString("yyyy-MM-dd HH:mm:ss");
                    if (separateBodies)
                    {
                        Execute(conn, "INSERT INTO Messages VALUES (@p0, @p1, @p2, @p3)", item.MessageId, item.ContainerId, item.Subject, received);
                        Execute(conn, "INSERT INTO Bodies VALUES (@p0, @p1)", item.MessageId, body);
                    }
                    else
                        Execute(conn, "INSERT INTO Messages VALUES (@p0, @p1, @p2, @p3, @p4)", item.MessageId, item.ContainerId, item.Subject, received, body);
                }
            }
            return items;
        }

        private static TextPart Text(string subtype, string text)
        {
            return new TextPart(subtype)
            {
                Text = text,
                ContentTransferEncoding = text.Any(c => c > 127) ? ContentEncoding.EightBit : ContentEncoding.SevenBit
            };
        }

        /// <summary>
        /// A message as MIME text with CRLF line ends and UTF-8 headers, with fixed ids and
        /// boundaries so that the same store is written every time.
        /// </summary>
        private static Item Mail(int containerId, string from, string to, string subject, DateTime date, MimeEntity body)
        {
            MimeMessage message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(from));
            message.To.Add(MailboxAddress.Parse(to));
            message.Subject = subject;
            message.Date = new DateTimeOffset(date, TimeSpan.Zero);
            message.MessageId = date.ToString("yyyyMMddHHmmss") + "@example.com";
            message.Body = body;
            int part = 0;
            void Number(MimeEntity entity)
            {
                if (entity is Multipart multipart)
                {
                    multipart.Boundary = "sample-boundary-" + (++part);
                    foreach (MimeEntity child in multipart)
                        Number(child);
                }
            }
            Number(body);

            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Dos;
            options.International = true;
            using (MemoryStream stream = new MemoryStream())
            {
                message.WriteTo(options, stream);
                return new Item { ContainerId = containerId, Subject = subject, Received = date, Text = Encoding.UTF8.GetString(stream.ToArray()) };
            }
        }

        private static Item Card(int containerId, string fullName, string name, string email, string phone)
        {
            return new Item
            {
                ContainerId = containerId,
                Subject = fullName,
                Text = "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:" + fullName + "\r\nN:" + name + "\r\nEMAIL;TYPE=INTERNET:" + email +
                    "\r\nTEL;TYPE=WORK:" + phone + "\r\nEND:VCARD\r\n"
            };
        }

        /// <summary>0: the text itself; 1: gzip, 2: zlib, 3: Base64 of its UTF-8 bytes.</summary>
        private static object Pack(string text, int form)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            switch (form)
            {
                case 0:
                    return text;
                case 1:
                    using (MemoryStream packed = new MemoryStream())
                    {
                        using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress))
                            gzip.Write(bytes, 0, bytes.Length);
                        return packed.ToArray();
                    }
                case 2:
                    using (MemoryStream packed = new MemoryStream())
                    {
                        packed.WriteByte(0x78);
                        packed.WriteByte(0x9C);
                        using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
                            deflate.Write(bytes, 0, bytes.Length);
                        uint a = 1, b = 0;
                        foreach (byte x in bytes)
                        {
                            a = (a + x) % 65521;
                            b = (b + a) % 65521;
                        }
                        uint adler = (b << 16) | a;
                        packed.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
                        return packed.ToArray();
                    }
                default:
                    return Encoding.ASCII.GetBytes(Convert.ToBase64String(bytes));
            }
        }

        private static void Execute(SqliteConnection conn, string sql, params object[] values)
        {
            using (SqliteCommand command = conn.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }
    }
}
