/*
 * Declares six named kinds, numbered implicitly from zero through five in order.
 */
using System.Windows.Forms;

namespace WelneLix
{
    public enum OPIMType
    {
        MBox,
        VCard,
        Text,
        Directory,
        Info,
        PkgInfo,
    }
}
