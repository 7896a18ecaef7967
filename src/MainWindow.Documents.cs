using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using Aspose.Email;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Word = DocumentFormat.OpenXml.Wordprocessing;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;

namespace WelneLix
{
    /// <summary>
    /// The document formats of ReadFolderStructure: a message as a document that shows its header
    /// block (labels in bold) and its body text, one paragraph per line. Item type 5 writes PDF
    /// (MigraDoc over PdfSharpCore), 6 OpenDocument text, 7 RTF and 8 Word (.docx, Open XML SDK).
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Any item type other than 5, 6 or 7 gets ".docx", which matches the default branch of
        /// WriteDocument, so the extension and the written format stay in step.
        /// </summary>
        private static string DocumentExtension(int itemType)
        {
            switch (itemType)
            {
                case 5:
                    return ".pdf";
                case 6:
                    return ".odt";
                case 7:
                    return ".rtf";
                default:
                    return ".docx";
            }
        }

        private static void WriteDocument(int itemType, MailMessage mail, string path)
        {
            List<KeyValuePair<string, string>> fields = MessageHeaderFields(mail);
            // A null body becomes one empty line. CRLF is folded to LF first so that splitting on
            // '\n' leaves no trailing '\r' in a line. A lone '\r' is not treated as a line break.
            string[] lines = (mail.Body ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            switch (itemType)
            {
                case 5:
                    WritePdf(mail.Subject, fields, lines, path);
                    break;
                case 6:
                    WriteOdt(fields, lines, path);
                    break;
                case 7:
                    WriteRtf(fields, lines, path);
                    break;
                default:
                    WriteDocx(fields, lines, path);
                    break;
            }
        }

        private static void WritePdf(string subject, List<KeyValuePair<string, string>> fields, string[] lines, string path)
        {
            Document document = new Document();
            document.Info.Title = subject;
            // A family the system has (PdfSharpCore reads the system's font files); else it takes any face.
            document.Styles[StyleNames.Normal].Font.Name = Environment.OSVersion.Platform == PlatformID.Win32NT ? "Arial" : "DejaVu Sans";
            Section section = document.AddSection();
            foreach (KeyValuePair<string, string> field in fields)
            {
                Paragraph paragraph = section.AddParagraph();
                paragraph.AddFormattedText(field.Key + ": ", TextFormat.Bold);
                paragraph.AddText(field.Value);
            }
            // An empty paragraph separates the header block from the body. The other three formats
            // do the same.
            section.AddParagraph();
            foreach (string line in lines)
                section.AddParagraph(line);
            // The true argument makes the renderer write Unicode text, so characters outside
            // Latin-1 in headers or body still show.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(path);
        }

        private static void WriteDocx(List<KeyValuePair<string, string>> fields, string[] lines, string path)
        {
            using (WordprocessingDocument document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                Word.Body body = new Word.Body();
                foreach (KeyValuePair<string, string> field in fields)
                {
                    // Preserve keeps the trailing space after the colon of the label run. Without
                    // it, the space between label and value would be dropped.
                    body.Append(new Word.Paragraph(
                        new Word.Run(new Word.RunProperties(new Word.Bold()), new Word.Text(field.Key + ": ") { Space = SpaceProcessingModeValues.Preserve }),
                        new Word.Run(new Word.Text(field.Value))));
                }
                body.Append(new Word.Paragraph());
                foreach (string line in lines)
                    body.Append(new Word.Paragraph(new Word.Run(new Word.Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                // Disposing the WordprocessingDocument at the end of the using block is what saves
                // the package to the path.
                document.AddMainDocumentPart().Document = new Word.Document(body);
            }
        }

        private static void WriteRtf(List<KeyValuePair<string, string>> fields, string[] lines, string path)
        {
            // \fs counts half-points, so \fs22 is 11 pt. Font 0 (Arial) is the default for the
            // whole document.
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\ansicpg1252\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}\\f0\\fs22\r\n");
            foreach (KeyValuePair<string, string> field in fields)
                rtf.Append("{\\b ").Append(RtfText(field.Key + ":")).Append("} ").Append(RtfText(field.Value)).Append("\\par\r\n");
            rtf.Append("\\par\r\n");
            foreach (string line in lines)
                rtf.Append(RtfText(line)).Append("\\par\r\n");
            File.WriteAllText(path, rtf.Append("}\r\n").ToString(), Encoding.ASCII);
        }

        /// <summary>Text for RTF: \ { } escaped, characters past ASCII as \uN with '?' for readers without Unicode.</summary>
        private static string RtfText(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    escaped.Append('\\').Append(c);
                else if (c == '\t')
                    escaped.Append("\\tab ");
                else if (c > 127)
                    escaped.Append("\\u").Append((int)(short)c).Append('?');
                else
                    escaped.Append(c);
            }
            return escaped.ToString();
        }

        /// <summary>An OpenDocument text: the mimetype entry first and stored, the manifest, the content.</summary>
        private static void WriteOdt(List<KeyValuePair<string, string>> fields, string[] lines, string path)
        {
            const string office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
            const string text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
            const string style = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
            const string manifest = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";
            // CloseOutput makes disposing each XmlWriter close its entry stream. In Create mode
            // only one entry may be open at a time, so each entry must be closed before the next
            // CreateEntry.
            XmlWriterSettings closing = new XmlWriterSettings { CloseOutput = true };
            // The archive owns the FileStream and closes it when disposed.
            using (ZipArchive zip = new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create))
            {
                // The mimetype entry must come first and be stored uncompressed. A UTF-8 encoding
                // without a BOM makes its bytes exactly the media type.
                using (StreamWriter mimetype = new StreamWriter(zip.CreateEntry("mimetype", CompressionLevel.NoCompression).Open(), new UTF8Encoding(false)))
                    mimetype.Write("application/vnd.oasis.opendocument.text");
                using (XmlWriter xml = XmlWriter.Create(zip.CreateEntry("META-INF/manifest.xml").Open(), closing))
                {
                    xml.WriteStartElement("manifest", "manifest", manifest);
                    xml.WriteAttributeString("manifest", "version", manifest, "1.2");
                    foreach (string[] entry in new[] { new[] { "/", "application/vnd.oasis.opendocument.text" }, new[] { "content.xml", "text/xml" } })
                    {
                        xml.WriteStartElement("manifest", "file-entry", manifest);
                        xml.WriteAttributeString("manifest", "full-path", manifest, entry[0]);
                        xml.WriteAttributeString("manifest", "media-type", manifest, entry[1]);
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                using (XmlWriter xml = XmlWriter.Create(zip.CreateEntry("content.xml").Open(), closing))
                {
                    xml.WriteStartElement("office", "document-content", office);
                    // The text and style namespaces are declared on the root, so nested elements
                    // reuse these prefixes instead of declaring them again.
                    xml.WriteAttributeString("xmlns", "text", null, text);
                    xml.WriteAttributeString("xmlns", "style", null, style);
                    xml.WriteAttributeString("office", "version", office, "1.2");
                    xml.WriteStartElement("automatic-styles", office);
                    xml.WriteStartElement("style", "style", style);
                    xml.WriteAttributeString("style", "name", style, "Label");
                    xml.WriteAttributeString("style", "family", style, "text");
                    xml.WriteStartElement("style", "text-properties", style);
                    // The fo namespace is declared only here, on the element that uses it.
                    xml.WriteAttributeString("fo", "font-weight", "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0", "bold");
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteStartElement("body", office);
                    xml.WriteStartElement("text", office);
                    foreach (KeyValuePair<string, string> field in fields)
                    {
                        xml.WriteStartElement("p", text);
                        xml.WriteStartElement("span", text);
                        xml.WriteAttributeString("style-name", text, "Label");
                        xml.WriteString(field.Key + ":");
                        xml.WriteEndElement();
                        // The space is written outside the span, so only the label and colon are
                        // bold.
                        xml.WriteString(" " + field.Value);
                        xml.WriteEndElement();
                    }
                    xml.WriteElementString("p", text, string.Empty);
                    foreach (string line in lines)
                        xml.WriteElementString("p", text, line);
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                }
            }
        }
    }
}
