/*
 * Mutable holder for a blob's content, carrying text or raw bytes plus a MIME type and suggested
 * file extension.
 */
using System.Windows.Forms;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        public static partial class BlobConverter
        {
            public sealed class BlobContent
            {
                /// <summary>
                /// Nothing here keeps IsText in step with Text or Bytes, so callers must set them
                /// together.
                /// </summary>
                public bool IsText { get; set; }
                public string Text { get; set; }
                public byte[] Bytes { get; set; }
                public string MimeType { get; set; }
                public string SuggestedExtension { get; set; }
            }
        }
    }
}
