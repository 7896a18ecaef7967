// Part of the replacement for Aspose.Email's MailMessage, over MimeKit: turns MIME text into a
// MailMessage and back, and writes the .msg (through MsgKit), .mhtml and .html forms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using MimeKit.Text;

namespace Aspose.Email
{
    internal static class MimeConversion
    {
        // Headers that MailMessage keeps in its own properties or that describe the body's
        // structure; they are rebuilt on save rather than copied from Headers.
        private static readonly HashSet<string> ManagedHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "From", "Sender", "To", "Cc", "Bcc", "Reply-To", "Subject", "Date", "Message-Id",
            "MIME-Version", "Content-Type", "Content-Transfer-Encoding", "Content-Disposition",
            "Content-Id", "Content-Description", "Content-Location"
        };

        // ---------------------------------------------------------------- MIME -> MailMessage

        public static MailMessage FromMime(MimeMessage mime)
        {
            var mail = new MailMessage();

            var from = mime.From.Mailboxes.FirstOrDefault() ?? mime.Sender;
            if (from != null) mail.From = MailAddress.FromMailbox(from);
            mail.To.AddFrom(mime.To);
            mail.CC.AddFrom(mime.Cc);
            mail.Bcc.AddFrom(mime.Bcc);
            mail.ReplyToList.AddFrom(mime.ReplyTo);
            mail.Subject = mime.Subject ?? string.Empty;
            mail.MessageId = mime.MessageId;
            mail.Date = ToLocal(mime.Date);

            foreach (var header in mime.Headers)
                mail.Headers.Add(header.Field, header.Value);

            var walker = new PartWalker(mail);
            if (mime.Body != null) walker.Walk(mime.Body, false);
            return mail;
        }

        private static DateTime ToLocal(DateTimeOffset date)
        {
            if (date == DateTimeOffset.MinValue) return DateTime.MinValue;
            try { return date.LocalDateTime; }
            catch { return date.DateTime; }
        }

        /// <summary>Sorts the parts of a MIME body into bodies, views, linked resources and attachments.</summary>
        private sealed class PartWalker
        {
            private readonly MailMessage mail;
            private bool haveText, haveHtml;
            private int unnamed;

            public PartWalker(MailMessage mail) { this.mail = mail; }

            // Returns what a body candidate became: "text", "html", an AlternateView, or null.
            public object Walk(MimeEntity entity, bool inAlternative)
            {
                switch (entity)
                {
                    case MultipartAlternative alternative:
                        foreach (var child in alternative) Walk(child, true);
                        return null;

                    case MultipartRelated related:
                        {
                            var root = related.Root;
                            object target = root != null ? Walk(root, inAlternative) : null;
                            foreach (var child in related)
                            {
                                if (ReferenceEquals(child, root)) continue;
                                if (child is MimePart part && !part.IsAttachment)
                                {
                                    var resource = MakeResource(part);
                                    if (target is AlternateView view) view.LinkedResources.Add(resource);
                                    else mail.LinkedResources.Add(resource);
                                }
                                else
                                {
                                    Walk(child, false);
                                }
                            }
                            return target;
                        }

                    case Multipart multipart:
                        foreach (var child in multipart) Walk(child, false);
                        return null;

                    case MessagePart messagePart:
                        mail.Attachments.Add(MakeAttachment(messagePart));
                        return null;

                    case TextPart text when !text.IsAttachment:
                        if (text.IsHtml && !haveHtml)
                        {
                            haveHtml = true;
                            mail.HtmlBody = text.Text;
                            return "html";
                        }
                        if (text.IsPlain && !haveText)
                        {
                            haveText = true;
                            mail.Body = text.Text;
                            return "text";
                        }
                        if (inAlternative)
                        {
                            var view = new AlternateView
                            {
                                ContentType = AttachmentBase.MakeContentType(text.ContentType.MimeType, text.ContentType.Name),
                                ContentId = text.ContentId,
                                Text = text.Text
                            };
                            view.SetBytes(Decode(text));
                            mail.AlternateViews.Add(view);
                            return view;
                        }
                        mail.Attachments.Add(MakeAttachment(text));
                        return null;

                    case MimePart part:
                        mail.Attachments.Add(MakeAttachment(part));
                        return null;
                }
                return null;
            }

            private string FallbackName(string prefix, string mimeType)
            {
                unnamed++;
                string ext;
                if (!MimeTypes.TryGetExtension(mimeType ?? string.Empty, out ext)) ext = ".dat";
                return prefix + unnamed + ext;
            }

            private Attachment MakeAttachment(MimePart part)
            {
                string mimeType = part.ContentType.MimeType;
                string name = part.FileName;
                if (string.IsNullOrEmpty(name)) name = FallbackName("attachment", mimeType);
                bool inline = part.ContentDisposition != null &&
                    string.Equals(part.ContentDisposition.Disposition, MimeKit.ContentDisposition.Inline, StringComparison.OrdinalIgnoreCase);
                var att = new Attachment
                {
                    Name = name,
                    ContentId = part.ContentId,
                    ContentType = AttachmentBase.MakeContentType(mimeType, name),
                    ContentDisposition = AttachmentBase.MakeDisposition(inline, name)
                };
                att.SetBytes(Decode(part));
                return att;
            }

            private Attachment MakeAttachment(MessagePart part)
            {
                string name = part.ContentDisposition?.FileName ?? part.ContentType.Name;
                if (string.IsNullOrEmpty(name))
                {
                    string subject = part.Message?.Subject;
                    name = (string.IsNullOrWhiteSpace(subject) ? "message" + (++unnamed) : SafeFileName(subject.Trim())) + ".eml";
                }
                byte[] data;
                using (var ms = new MemoryStream())
                {
                    part.Message?.WriteTo(ms);
                    data = ms.ToArray();
                }
                var att = new Attachment
                {
                    Name = name,
                    ContentId = part.ContentId,
                    ContentType = AttachmentBase.MakeContentType(part.ContentType.MimeType, name),
                    ContentDisposition = AttachmentBase.MakeDisposition(false, name)
                };
                att.SetBytes(data);
                return att;
            }

            // A subject made usable as a file name: characters that names cannot hold become '_'.
            private static string SafeFileName(string text)
            {
                var sb = new StringBuilder(text.Length);
                foreach (char c in text)
                    sb.Append(Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 || c == ':' || c == '*' || c == '?' ||
                              c == '"' || c == '<' || c == '>' || c == '|' || c == '\\' || c == '/' ? '_' : c);
                return sb.ToString();
            }

            private LinkedResource MakeResource(MimePart part)
            {
                string mimeType = part.ContentType.MimeType;
                string name = part.FileName;
                if (string.IsNullOrEmpty(name)) name = FallbackName("resource", mimeType);
                var res = new LinkedResource
                {
                    ContentId = part.ContentId,
                    ContentType = AttachmentBase.MakeContentType(mimeType, name),
                    ContentDisposition = AttachmentBase.MakeDisposition(true, name)
                };
                res.SetBytes(Decode(part));
                return res;
            }

            private static byte[] Decode(MimePart part)
            {
                if (part.Content == null) return new byte[0];
                using (var ms = new MemoryStream())
                {
                    part.Content.DecodeTo(ms);
                    return ms.ToArray();
                }
            }
        }

        // ---------------------------------------------------------------- MailMessage -> MIME

        public static MimeMessage ToMime(MailMessage mail)
        {
            var mime = new MimeMessage();

            foreach (var kv in mail.Headers)
            {
                if (ManagedHeaders.Contains(kv.Key)) continue;
                try { mime.Headers.Add(kv.Key, kv.Value); } catch { }
            }

            // MimeMessage starts with a Date and a Message-Id of its own; only the message's own are kept.
            mime.Headers.Remove(HeaderId.Date);
            mime.Headers.Remove(HeaderId.MessageId);

            var from = mail.From?.ToMailbox();
            if (from != null) mime.From.Add(from);
            mail.To.CopyTo(mime.To);
            mail.CC.CopyTo(mime.Cc);
            mail.Bcc.CopyTo(mime.Bcc);
            mail.ReplyToList.CopyTo(mime.ReplyTo);
            mime.Subject = mail.Subject ?? string.Empty;
            if (mail.Date != DateTime.MinValue)
            {
                try { mime.Date = new DateTimeOffset(mail.Date); } catch { }
            }
            if (!string.IsNullOrEmpty(mail.MessageId)) mime.MessageId = mail.MessageId;

            var alternatives = new List<MimeEntity>();
            if (mail.HasOwnTextBody || !mail.IsBodyHtml)
                alternatives.Add(new TextPart(TextFormat.Plain) { Text = mail.Body ?? string.Empty });
            if (mail.IsBodyHtml)
                alternatives.Add(WithResources(new TextPart(TextFormat.Html) { Text = mail.HtmlBody }, mail.LinkedResources));
            foreach (var view in mail.AlternateViews)
                alternatives.Add(WithResources(ViewPart(view), view.LinkedResources));

            MimeEntity body;
            if (alternatives.Count == 1)
            {
                body = alternatives[0];
            }
            else
            {
                var alt = new MultipartAlternative();
                foreach (var part in alternatives) alt.Add(part);
                body = alt;
            }

            if (mail.Attachments.Count > 0)
            {
                var mixed = new Multipart("mixed") { body };
                foreach (var att in mail.Attachments) mixed.Add(AttachmentPart(att));
                body = mixed;
            }

            mime.Body = body;
            return mime;
        }

        private static MimeEntity WithResources(MimeEntity root, LinkedResourceCollection resources)
        {
            if (resources.Count == 0) return root;
            var related = new MultipartRelated { root };
            foreach (var res in resources)
            {
                var part = BinaryPart(res.ContentType, res.GetBytes());
                part.ContentDisposition = new MimeKit.ContentDisposition(MimeKit.ContentDisposition.Inline);
                if (!string.IsNullOrEmpty(res.FileName)) part.FileName = res.FileName;
                if (!string.IsNullOrEmpty(res.ContentId)) part.ContentId = res.ContentId;
                related.Add(part);
            }
            // The first child is the root when no "start" parameter names another.
            return related;
        }

        private static MimeEntity ViewPart(AlternateView view)
        {
            string mimeType = view.ContentType?.MediaType ?? "text/plain";
            if (view.Text != null && mimeType.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                return new TextPart(mimeType.Substring(5)) { Text = view.Text };
            return BinaryPart(view.ContentType, view.GetBytes());
        }

        private static MimeEntity AttachmentPart(Attachment att)
        {
            string mimeType = att.ContentType?.MediaType ?? "application/octet-stream";
            if (string.Equals(mimeType, "message/rfc822", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var inner = MimeMessage.Load(new MemoryStream(att.GetBytes()));
                    var mp = new MessagePart("rfc822") { Message = inner };
                    mp.ContentDisposition = new MimeKit.ContentDisposition(MimeKit.ContentDisposition.Attachment) { FileName = att.Name };
                    return mp;
                }
                catch { }
            }
            var part = BinaryPart(att.ContentType, att.GetBytes());
            bool inline = att.ContentDisposition != null && att.ContentDisposition.Inline;
            part.ContentDisposition = new MimeKit.ContentDisposition(inline ? MimeKit.ContentDisposition.Inline : MimeKit.ContentDisposition.Attachment);
            if (!string.IsNullOrEmpty(att.Name)) part.FileName = att.Name;
            if (!string.IsNullOrEmpty(att.ContentId)) part.ContentId = att.ContentId;
            return part;
        }

        private static MimePart BinaryPart(System.Net.Mime.ContentType contentType, byte[] data)
        {
            MimeKit.ContentType ct;
            if (contentType == null || !MimeKit.ContentType.TryParse(contentType.MediaType, out ct))
                ct = new MimeKit.ContentType("application", "octet-stream");
            return new MimePart(ct)
            {
                Content = new MimeContent(new MemoryStream(data ?? new byte[0])),
                ContentTransferEncoding = ContentEncoding.Base64
            };
        }

        // ---------------------------------------------------------------- writers

        public static void WriteEml(MailMessage mail, Stream stream)
        {
            ToMime(mail).WriteTo(FormatOptions.Default, stream);
        }

        public static void WriteMsg(MailMessage mail, Stream stream)
        {
            using (var eml = new MemoryStream())
            {
                WriteEml(mail, eml);
                eml.Position = 0;
                // MsgKit reads the MIME text back with MimeKit and writes the Outlook file.
                using (var msg = new MemoryStream())
                {
                    MsgKit.Converter.ConvertEmlToMsg(eml, msg);
                    msg.Position = 0;
                    msg.CopyTo(stream);
                }
            }
        }

        /// <summary>A web archive: multipart/related with the HTML page as root and the inline resources.</summary>
        public static void WriteMhtml(MailMessage mail, Stream stream)
        {
            var page = new TextPart(TextFormat.Html) { Text = BuildPage(mail, null) };
            var root = WithResources(page, AllResources(mail));

            var mime = new MimeMessage();
            mime.Headers.Remove(HeaderId.Date);
            mime.Headers.Remove(HeaderId.MessageId);
            var from = mail.From?.ToMailbox();
            if (from != null) mime.From.Add(from);
            mime.Subject = mail.Subject ?? string.Empty;
            if (mail.Date != DateTime.MinValue)
            {
                try { mime.Date = new DateTimeOffset(mail.Date); } catch { }
            }
            mime.Body = root;
            mime.WriteTo(FormatOptions.Default, stream);
        }

        /// <summary>A single HTML page; cid: references become data: URIs so the images show.</summary>
        public static void WriteHtml(MailMessage mail, Stream stream)
        {
            var byCid = new Dictionary<string, LinkedResource>(StringComparer.OrdinalIgnoreCase);
            foreach (var res in AllResources(mail))
                if (!string.IsNullOrEmpty(res.ContentId) && !byCid.ContainsKey(res.ContentId))
                    byCid[res.ContentId] = res;
            byte[] bytes = new UTF8Encoding(false).GetBytes(BuildPage(mail, byCid));
            stream.Write(bytes, 0, bytes.Length);
        }

        private static LinkedResourceCollection AllResources(MailMessage mail)
        {
            var all = new LinkedResourceCollection();
            all.AddRange(mail.LinkedResources);
            foreach (var view in mail.AlternateViews) all.AddRange(view.LinkedResources);
            return all;
        }

        private static string BuildPage(MailMessage mail, Dictionary<string, LinkedResource> inlineByCid)
        {
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\">\r\n<title>")
              .Append(WebUtility.HtmlEncode(mail.Subject ?? string.Empty))
              .Append("</title>\r\n</head>\r\n<body>\r\n<table class=\"message-header\">\r\n");
            HeaderRow(sb, "From", mail.From?.ToString());
            if (mail.Date != DateTime.MinValue)
                HeaderRow(sb, "Sent", mail.Date.ToString("dddd, MMMM d, yyyy h:mm tt", System.Globalization.CultureInfo.InvariantCulture));
            HeaderRow(sb, "To", mail.To.ToString());
            HeaderRow(sb, "Cc", mail.CC.ToString());
            HeaderRow(sb, "Subject", mail.Subject);
            if (mail.Attachments.Count > 0)
                HeaderRow(sb, "Attachments", string.Join("; ", mail.Attachments.Select(a => a.Name)));
            sb.Append("</table>\r\n<hr>\r\n");

            if (mail.IsBodyHtml)
            {
                string html = BodyContent(mail.HtmlBody);
                if (inlineByCid != null) html = InlineImages(html, inlineByCid);
                sb.Append(html);
            }
            else
            {
                sb.Append("<pre style=\"white-space: pre-wrap; font-family: inherit\">")
                  .Append(WebUtility.HtmlEncode(mail.Body ?? string.Empty))
                  .Append("</pre>");
            }
            sb.Append("\r\n</body>\r\n</html>\r\n");
            return sb.ToString();
        }

        private static void HeaderRow(StringBuilder sb, string label, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            sb.Append("<tr><th style=\"text-align:left; vertical-align:top\">").Append(label)
              .Append(":</th><td>").Append(WebUtility.HtmlEncode(value)).Append("</td></tr>\r\n");
        }

        // The part between <body ...> and </body>, or the whole text when it has no body element.
        private static string BodyContent(string html)
        {
            int open = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            if (open < 0) return html;
            int start = html.IndexOf('>', open);
            if (start < 0) return html;
            int end = html.IndexOf("</body>", start, StringComparison.OrdinalIgnoreCase);
            return end < 0 ? html.Substring(start + 1) : html.Substring(start + 1, end - start - 1);
        }

        private static string InlineImages(string html, Dictionary<string, LinkedResource> byCid)
        {
            foreach (var kv in byCid)
            {
                string uri = "data:" + (kv.Value.ContentType?.MediaType ?? "application/octet-stream") +
                             ";base64," + Convert.ToBase64String(kv.Value.GetBytes());
                html = ReplaceIgnoreCase(html, "cid:" + kv.Key, uri);
            }
            return html;
        }

        private static string ReplaceIgnoreCase(string text, string find, string replacement)
        {
            var sb = new StringBuilder();
            int pos = 0;
            while (true)
            {
                int i = text.IndexOf(find, pos, StringComparison.OrdinalIgnoreCase);
                if (i < 0) break;
                sb.Append(text, pos, i - pos).Append(replacement);
                pos = i + find.Length;
            }
            sb.Append(text, pos, text.Length - pos);
            return sb.ToString();
        }

        // ---------------------------------------------------------------- HTML to text

        /// <summary>The readable text of a HTML document: tags dropped, blocks and breaks as new lines.</summary>
        public static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            var sb = new StringBuilder();
            var tokenizer = new HtmlTokenizer(new StringReader(html)) { DecodeCharacterReferences = true };
            int hidden = 0;
            HtmlToken token;
            while (tokenizer.ReadNextToken(out token))
            {
                if (token is HtmlTagToken tag)
                {
                    switch (tag.Id)
                    {
                        case HtmlTagId.Script:
                        case HtmlTagId.Style:
                        case HtmlTagId.Head:
                        case HtmlTagId.Title:
                            if (tag.IsEndTag) { if (hidden > 0) hidden--; }
                            else if (!tag.IsEmptyElement) hidden++;
                            break;
                        case HtmlTagId.Br:
                            sb.Append("\r\n");
                            break;
                        case HtmlTagId.P:
                        case HtmlTagId.Div:
                        case HtmlTagId.TR:
                        case HtmlTagId.LI:
                        case HtmlTagId.H1:
                        case HtmlTagId.H2:
                        case HtmlTagId.H3:
                        case HtmlTagId.H4:
                        case HtmlTagId.H5:
                        case HtmlTagId.H6:
                        case HtmlTagId.Table:
                            if (sb.Length > 0 && !EndsWithNewLine(sb)) sb.Append("\r\n");
                            break;
                        case HtmlTagId.TD:
                        case HtmlTagId.TH:
                            if (tag.IsEndTag) sb.Append('\t');
                            break;
                    }
                }
                else if (token is HtmlDataToken data && !(token is HtmlScriptDataToken) && hidden == 0)
                {
                    // Runs of white space inside the HTML count as one space, as a browser shows them.
                    string text = System.Text.RegularExpressions.Regex.Replace(data.Data, @"[ \t\r\n\f]+", " ");
                    if (EndsWithNewLine(sb)) text = text.TrimStart(' ');
                    sb.Append(text);
                }
            }
            return sb.ToString().Trim();
        }

        private static bool EndsWithNewLine(StringBuilder sb) => sb.Length > 0 && sb[sb.Length - 1] == '\n';
    }
}
