// Replacement for Aspose.Email's SaveOptions (the formats MailMessage.Save writes) with the
// members this program calls, over MimeKit.
namespace Aspose.Email
{
    /// <summary>The file formats a MailMessage can be saved in.</summary>
    public enum SaveFormat
    {
        Eml,
        Mhtml,
        Html
    }

    /// <summary>Which format MailMessage.Save writes.</summary>
    public abstract class SaveOptions
    {
        protected SaveOptions(SaveFormat format) { Format = format; }

        public SaveFormat Format { get; }

        /// <summary>MIME text (.eml).</summary>
        public static EmlSaveOptions DefaultEml => new EmlSaveOptions();

        /// <summary>Web archive (.mht/.mhtml): a header block and the body with its inline resources.</summary>
        public static MhtSaveOptions DefaultMhtml => new MhtSaveOptions();

        /// <summary>A single .html page: a header block and the body, inline images embedded.</summary>
        public static HtmlSaveOptions DefaultHtml => new HtmlSaveOptions();
    }

    public class EmlSaveOptions : SaveOptions { public EmlSaveOptions() : base(SaveFormat.Eml) { } }

    public class MhtSaveOptions : SaveOptions { public MhtSaveOptions() : base(SaveFormat.Mhtml) { } }

    public class HtmlSaveOptions : SaveOptions { public HtmlSaveOptions() : base(SaveFormat.Html) { } }
}
