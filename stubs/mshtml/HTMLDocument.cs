// Stand-in for the MSHTML primary interop assembly (Microsoft.mshtml), which no registry serves:
// the COM interface declaration alone, so that "as mshtml.HTMLDocument" and dynamic calls on the
// WebBrowser's document work on Windows.
namespace mshtml
{
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
    }
}
