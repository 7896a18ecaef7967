// Replacement for Aspose.Email's Attachment, LinkedResource and AlternateView (and their
// collections) with the members this program calls, over MimeKit (the parts of a MIME message).
using System.Collections.Generic;
using System.IO;
using System.Net.Mime;

namespace Aspose.Email
{
    /// <summary>What attachments, linked resources and alternate views share: content and its type.</summary>
    public abstract class AttachmentBase
    {
        private MemoryStream content = new MemoryStream();

        /// <summary>The decoded content; a seekable stream the callers rewind before copying.</summary>
        public Stream ContentStream => content;

        public ContentType ContentType { get; set; } = new ContentType("application/octet-stream");

        /// <summary>Content-ID without angle brackets, or null.</summary>
        public string ContentId { get; set; }

        internal byte[] GetBytes() => content.ToArray();

        internal void SetBytes(byte[] data)
        {
            content = new MemoryStream();
            if (data != null) content.Write(data, 0, data.Length);
            content.Position = 0;
        }

        internal static ContentType MakeContentType(string mimeType, string name)
        {
            ContentType ct;
            try { ct = new ContentType(string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType); }
            catch { ct = new ContentType("application/octet-stream"); }
            if (!string.IsNullOrEmpty(name))
            {
                try { ct.Name = name; } catch { }
            }
            return ct;
        }

        internal static ContentDisposition MakeDisposition(bool inline, string fileName)
        {
            var cd = new ContentDisposition { Inline = inline };
            if (!string.IsNullOrEmpty(fileName))
            {
                try { cd.FileName = fileName; } catch { }
            }
            return cd;
        }
    }

    /// <summary>A file attached to a message.</summary>
    public class Attachment : AttachmentBase
    {
        internal Attachment() { }

        /// <summary>The file name; a part that names none gets "attachmentN" with an extension for its type.</summary>
        public string Name { get; set; } = string.Empty;

        public ContentDisposition ContentDisposition { get; set; } = new ContentDisposition();

        /// <summary>Writes the content to a file, replacing it.</summary>
        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, GetBytes());
        }

        /// <summary>Writes the content into a stream.</summary>
        public void Save(Stream stream)
        {
            byte[] data = GetBytes();
            stream.Write(data, 0, data.Length);
        }
    }

    /// <summary>An inline resource (an image a HTML body refers to by cid:).</summary>
    public class LinkedResource : AttachmentBase
    {
        internal LinkedResource() { }

        public ContentDisposition ContentDisposition { get; set; } = new ContentDisposition { Inline = true };

        /// <summary>The resource's file name, or empty.</summary>
        internal string FileName => ContentDisposition?.FileName ?? ContentType?.Name ?? string.Empty;
    }

    /// <summary>A further rendering of the body (a text part besides the main plain and HTML bodies).</summary>
    public class AlternateView : AttachmentBase
    {
        internal AlternateView() { }

        public LinkedResourceCollection LinkedResources { get; } = new LinkedResourceCollection();

        internal string Text { get; set; }
    }

    public class AttachmentCollection : List<Attachment> { }

    public class LinkedResourceCollection : List<LinkedResource> { }

    public class AlternateViewCollection : List<AlternateView> { }
}
