// Replacement for Aspose.Email's License with the member this program calls. The replacement
// needs no licence, so there is nothing to check.
using System.IO;

namespace Aspose.Email
{
    public class License
    {
        /// <summary>Accepted and ignored: the replacement asks for no licence.</summary>
        public void SetLicense(Stream licenseStream) { }
    }
}
