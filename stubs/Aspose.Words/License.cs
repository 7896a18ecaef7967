// Replacement for Aspose.Words: the program only sets its licence. No key is asked for; the stream is left unread.
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }
}
