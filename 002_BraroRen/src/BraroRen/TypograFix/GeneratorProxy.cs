/*
 * Forwards Generate to the wrapped Generator and returns its result and out values, always passing
 * true as the fourth argument.
 */
using BraroRen.TypograFix.Common;
using BraroRen.TypograFixImpl;

namespace BraroRen.TypograFix
{
    public sealed class GeneratorProxy
    {
		private readonly Generator generator;

		public GeneratorProxy(Generator generator)
		{
			this.generator = generator;
		}

        public string Generate(string text, ConversionOptions options, int timeoutMsec, out ConversionStatus status, out string conversionMessage)
        {
            return generator.Generate(text, options, timeoutMsec, true, out status, out conversionMessage);
        }
    }
}
