namespace BraroRen.TypograFix
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Windows.Interop;

    /// <summary>
    /// Turns a WPF WebBrowser's script-error dialogs on or off by reaching the underlying browser
    /// object through COM and setting its Silent property by late binding.
    /// </summary>
    public class BrowserSilencer
    {
        // http://msdn.microsoft.com/en-us/library/ms537627(v=vs.85).aspx
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid,
                             [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        public static void SetSilent(WebBrowser browser, Boolean silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            // The document is null before any page has loaded or when it does not expose the
            // service-provider interface; in either case nothing is changed.
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                // The returned HRESULT is not checked; the null test below is the only guard on
                // whether the lookup worked.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Uses a late-bound property put through IDispatch, so no interop assembly for
                    // the browser interface is needed.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });


                }
            }
        }
    }
}
