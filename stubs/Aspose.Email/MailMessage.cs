// Replacement for Aspose.Email's MailMessage (and its header list) with the members this program
// calls, over MimeKit: Load parses MIME text, Save writes .eml, .mhtml or .html.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email
{
    /// <summary>An e-mail message: addresses, subject, date, bodies, headers and parts.</summary>
    public class MailMessage
    {
        private string textBody;

        public MailMessage() { }

        public MailAddress From { get; set; }

        public MailAddressCollection To { get; set; } = new MailAddressCollection();

        public MailAddressCollection CC { get; set; } = new MailAddressCollection();

        public MailAddressCollection Bcc { get; set; } = new MailAddressCollection();

        public MailAddressCollection ReplyToList { get; set; } = new MailAddressCollection();

        public string Subject { get; set; } = string.Empty;

        /// <summary>The Date header as local time; DateTime.MinValue when the message has none.</summary>
        public DateTime Date { get; set; } = DateTime.MinValue;

        /// <summary>The Message-ID without angle brackets, or null.</summary>
        public string MessageId { get; set; }

        /// <summary>
        /// The plain-text body. A message with only a HTML body gives that body's text.
        /// </summary>
        public string Body
        {
            get
            {
                if (textBody != null) return textBody;
                if (!string.IsNullOrEmpty(HtmlBody)) return MimeConversion.HtmlToText(HtmlBody);
                return string.Empty;
            }
            set { textBody = value; }
        }

        /// <summary>The HTML body, or null when the message has none.</summary>
        public string HtmlBody { get; set; }

        /// <summary>True when the message has a HTML body.</summary>
        public bool IsBodyHtml => !string.IsNullOrEmpty(HtmlBody);

        /// <summary>Html when the message has a HTML body, else PlainText.</summary>
        public BodyContentType BodyType => IsBodyHtml ? BodyContentType.Html : BodyContentType.PlainText;

        /// <summary>Every header of the message, in order.</summary>
        public HeaderCollection Headers { get; } = new HeaderCollection();

        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        public AlternateViewCollection AlternateViews { get; } = new AlternateViewCollection();

        /// <summary>Inline resources of the HTML body.</summary>
        public LinkedResourceCollection LinkedResources { get; } = new LinkedResourceCollection();

        /// <summary>True when the message has a plain-text body of its own.</summary>
        internal bool HasOwnTextBody => textBody != null;

        /// <summary>Reads a message from MIME text (an .eml file's content).</summary>
        public static MailMessage Load(Stream stream)
        {
            var mime = MimeKit.MimeMessage.Load(stream);
            return MimeConversion.FromMime(mime);
        }

        /// <summary>Writes the message in the format the options name.</summary>
        public void Save(string fileName, SaveOptions options)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Save(fs, options);
        }

        /// <summary>Writes the message in the format the options name.</summary>
        public void Save(Stream stream, SaveOptions options)
        {
            switch ((options ?? SaveOptions.DefaultEml).Format)
            {
                case SaveFormat.Mhtml:
                    MimeConversion.WriteMhtml(this, stream);
                    break;
                case SaveFormat.Html:
                    MimeConversion.WriteHtml(this, stream);
                    break;
                default:
                    MimeConversion.WriteEml(this, stream);
                    break;
            }
        }
    }

    /// <summary>The message's headers as name/value pairs, in order.</summary>
    public class HeaderCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            items.Add(new KeyValuePair<string, string>(name, value ?? string.Empty));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
