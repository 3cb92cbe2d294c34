using System;

namespace BraroRen.TypograFixImpl
{
    public static class HtmlEncodedSourceCodeToMarkupConverter
    {
        public static string Convert(string html)
        {
            throw new NotImplementedException();
        }
    }
}
