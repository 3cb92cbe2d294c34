using System;
using System.Windows.Documents;
using BraroRen.TypograFix;
using BraroRen.TypograFix.Common;
using ConversionStatus = BraroRen.TypograFix.ConversionStatus;

namespace BraroRen.TypograFixImpl
{
    /// <summary>
    /// The converter: typographic HTML from lightly marked-up text.
    /// </summary>
    public class Generator
    {
        public string Generate(string text, ConversionOptions options, int timeoutMsec, bool validate,
                               out ConversionStatus status, out string message)
        {
            throw new NotImplementedException();
        }

        public static FlowDocument Transform(string text, PrintOptions options, int timeoutMsec)
        {
            throw new NotImplementedException();
        }

        public static string CodeFormat(string code, string annotation, char language, ConversionOptions options)
        {
            throw new NotImplementedException();
        }

        public static string RegenerateFreeformImage(ConversionOptions options, string markup, int maxWidth, bool transparent)
        {
            throw new NotImplementedException();
        }
    }
}
