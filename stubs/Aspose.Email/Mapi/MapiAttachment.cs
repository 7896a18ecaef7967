// Replacement for Aspose.Email's MapiAttachment, its collection, MapiProperty(Collection) and the
// MapiPropertyTag values this program calls, over MimeKit (MIME types of attachments).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Aspose.Email.Mapi
{
    /// <summary>MAPI property tags the program reads (values from the MAPI specification).</summary>
    public static class MapiPropertyTag
    {
        /// <summary>PR_ATTACH_CONTENT_ID, 8-bit string form.</summary>
        public const long PR_ATTACH_CONTENT_ID = 0x3712001E;

        /// <summary>PR_ATTACH_CONTENT_ID, Unicode string form.</summary>
        public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
    }

    /// <summary>The value of one MAPI property.</summary>
    public class MapiProperty
    {
        public MapiProperty(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public string GetString()
        {
            if (Value is byte[] bytes) return Encoding.Unicode.GetString(bytes).TrimEnd('\0');
            return Value?.ToString();
        }
    }

    /// <summary>Properties by tag.</summary>
    public class MapiPropertyCollection : Dictionary<long, MapiProperty>
    {
        internal void Set(long tag, object value) => this[tag] = new MapiProperty(value);
    }

    /// <summary>A file attached to a MAPI item.</summary>
    public class MapiAttachment
    {
        private MapiAttachment() { }

        internal static MapiAttachment FromContent(string name, string mimeType, string contentId, byte[] data)
        {
            name = string.IsNullOrEmpty(name) ? "attachment" : name;
            var a = new MapiAttachment
            {
                LongFileName = name,
                DisplayName = name,
                FileName = ShortName(name),
                BinaryData = data ?? new byte[0],
                MimeTag = string.IsNullOrEmpty(mimeType) ? MimeKit.MimeTypes.GetMimeType(name) : mimeType
            };
            string ext = Path.GetExtension(name);
            a.Extension = string.IsNullOrEmpty(ext) ? null : ext;
            if (!string.IsNullOrEmpty(contentId))
            {
                a.Properties.Set(MapiPropertyTag.PR_ATTACH_CONTENT_ID, contentId);
                a.Properties.Set(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W, contentId);
            }
            return a;
        }

        /// <summary>The full file name.</summary>
        public string LongFileName { get; private set; }

        /// <summary>The name Outlook shows.</summary>
        public string DisplayName { get; private set; }

        /// <summary>The 8.3 short file name.</summary>
        public string FileName { get; private set; }

        /// <summary>The extension with its dot (".pdf"), or null when the name has none.</summary>
        public string Extension { get; private set; }

        /// <summary>The MIME type.</summary>
        public string MimeTag { get; private set; }

        public byte[] BinaryData { get; private set; }

        public MapiPropertyCollection Properties { get; } = new MapiPropertyCollection();

        /// <summary>Writes the content to a file, replacing it.</summary>
        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, BinaryData);
        }

        // An 8.3 name: up to 8 characters of the name (letters and digits) and 3 of the extension.
        private static string ShortName(string name)
        {
            string baseName = Path.GetFileNameWithoutExtension(name) ?? string.Empty;
            string ext = (Path.GetExtension(name) ?? string.Empty).TrimStart('.');
            var sb = new StringBuilder();
            foreach (char c in baseName)
                if (char.IsLetterOrDigit(c) && c < 128) sb.Append(char.ToUpperInvariant(c));
            string b = sb.Length == 0 ? "FILE" : sb.ToString();
            if (b.Length > 8) b = b.Substring(0, 6) + "~1";
            string e = ext.Length > 3 ? ext.Substring(0, 3) : ext;
            return e.Length > 0 ? b + "." + e.ToUpperInvariant() : b;
        }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }
}
