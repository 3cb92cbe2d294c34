// Stand-in for the native freeform renderer behind NativeMethods.RenderMarkup.
namespace BraroRen.TypograFixImpl
{
    using System;

    public enum HRESULT
    {
        S_OK = 0,
        E_INVALIDARG = unchecked((int) 0x80070057)
    }

    public static class NativeMethods
    {
        public static HRESULT RenderMarkup(IntPtr buffer, string markup, int width, int height, int stride,
                                           string fontFamily, float fontSize, bool smallCaps, bool italic,
                                           bool contextualLigatures, bool standardLigatures, bool swash,
                                           int stylisticSet, float lineSpacing, float baseline)
        {
            throw new NotImplementedException();
        }
    }
}
