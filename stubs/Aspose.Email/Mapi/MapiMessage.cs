// Replacement for Aspose.Email's MapiMessage, MapiRecipient(Collection), MapiRecipientType and
// BodyContentType with the members this program calls, over MimeKit (a MapiMessage is the MAPI
// view of a MailMessage) and MsgKit (saving as .msg).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aspose.Email.Mapi
{
    /// <summary>Which body a message or item carries.</summary>
    public enum BodyContentType
    {
        PlainText,
        Html,
        Rtf
    }

    public enum MapiRecipientType
    {
        MAPI_TO = 1,
        MAPI_CC = 2,
        MAPI_BCC = 3
    }

    /// <summary>One recipient of a message or an attendee of an appointment.</summary>
    public class MapiRecipient
    {
        public MapiRecipient(string emailAddress, string displayName, MapiRecipientType recipientType)
        {
            EmailAddress = emailAddress ?? string.Empty;
            DisplayName = displayName ?? string.Empty;
            RecipientType = recipientType;
        }

        public string EmailAddress { get; set; }

        public string DisplayName { get; set; }

        public MapiRecipientType RecipientType { get; set; }
    }

    public class MapiRecipientCollection : List<MapiRecipient>
    {
        public void Add(string emailAddress, string displayName, MapiRecipientType recipientType)
        {
            Add(new MapiRecipient(emailAddress, displayName, recipientType));
        }
    }

    /// <summary>
    /// The MAPI (Outlook) view of a message: sender, display lists of recipients, delivery time,
    /// bodies, recipients and attachments (the linked resources included, as Outlook keeps them).
    /// </summary>
    public class MapiMessage
    {
        private MailMessage source;

        private MapiMessage() { }

        /// <summary>Builds the MAPI view of a mail message.</summary>
        public static MapiMessage FromMailMessage(MailMessage message)
        {
            var m = new MapiMessage { source = message };
            m.Subject = message.Subject ?? string.Empty;
            m.SenderName = message.From == null ? string.Empty :
                (string.IsNullOrEmpty(message.From.DisplayName) ? message.From.Address : message.From.DisplayName);
            m.SenderEmailAddress = message.From?.Address ?? string.Empty;
            m.DeliveryTime = message.Date;
            m.Body = message.Body;
            m.BodyHtml = message.HtmlBody ?? string.Empty;
            m.BodyType = message.BodyType;
            foreach (var a in message.To) m.Recipients.Add(a.Address, a.DisplayName, MapiRecipientType.MAPI_TO);
            foreach (var a in message.CC) m.Recipients.Add(a.Address, a.DisplayName, MapiRecipientType.MAPI_CC);
            foreach (var a in message.Bcc) m.Recipients.Add(a.Address, a.DisplayName, MapiRecipientType.MAPI_BCC);

            foreach (var att in message.Attachments)
                m.Attachments.Add(MapiAttachment.FromContent(att.Name, att.ContentType?.MediaType, att.ContentId, att.GetBytes()));
            foreach (var res in message.LinkedResources)
                m.Attachments.Add(MapiAttachment.FromContent(res.FileName, res.ContentType?.MediaType, res.ContentId, res.GetBytes()));
            foreach (var view in message.AlternateViews)
                foreach (var res in view.LinkedResources)
                    m.Attachments.Add(MapiAttachment.FromContent(res.FileName, res.ContentType?.MediaType, res.ContentId, res.GetBytes()));
            return m;
        }

        public string Subject { get; private set; } = string.Empty;

        public string SenderName { get; private set; } = string.Empty;

        public string SenderEmailAddress { get; private set; } = string.Empty;

        /// <summary>When the message arrived; the message's Date here.</summary>
        public DateTime DeliveryTime { get; private set; } = DateTime.MinValue;

        /// <summary>The plain-text body (the HTML body's text when there is no plain body).</summary>
        public string Body { get; private set; } = string.Empty;

        /// <summary>The HTML body, or empty.</summary>
        public string BodyHtml { get; private set; } = string.Empty;

        public BodyContentType BodyType { get; private set; } = BodyContentType.PlainText;

        public MapiRecipientCollection Recipients { get; } = new MapiRecipientCollection();

        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        /// <summary>The To recipients' display names (their addresses when nameless), joined with "; ".</summary>
        public string DisplayTo => DisplayList(MapiRecipientType.MAPI_TO);

        public string DisplayCc => DisplayList(MapiRecipientType.MAPI_CC);

        private string DisplayList(MapiRecipientType type)
        {
            return string.Join("; ", Recipients.Where(r => r.RecipientType == type)
                .Select(r => string.IsNullOrEmpty(r.DisplayName) ? r.EmailAddress : r.DisplayName));
        }

        /// <summary>Writes the message as an Outlook .msg file (MsgKit).</summary>
        public void Save(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                MimeConversion.WriteMsg(source, fs);
        }

        /// <summary>Writes the message's MIME text (for the PST stand-in).</summary>
        internal void SaveAsEml(Stream stream)
        {
            MimeConversion.WriteEml(source, stream);
        }
    }
}
