// Replacement for Aspose.Words: the program only sets its licence. No key is asked for; the stream is read and left.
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
