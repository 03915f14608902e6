using System.Globalization;
using System.Text;

namespace LorreVex.Share.Utils
{
    /// <summary>
    /// The ANSI code page of the current culture, in which the Windows tool reads and writes its
    /// profile files.
    /// </summary>
    public static class ANSICodePage
    {
        public static Encoding Encoding
        {
            get
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
            }
        }
    }
}
