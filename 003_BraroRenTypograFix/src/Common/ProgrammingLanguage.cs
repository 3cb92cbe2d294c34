/*
 * Lists programming languages, each tagged with a Description holding its display text, such as
 * "C#" for CSharp.
 */
using System.ComponentModel;

namespace BraroRen.TypograFix.Common
{
    public enum ProgrammingLanguage
    {
        /// <summary>
        /// As the first member, None equals zero and is the enum's default value.
        /// </summary>
        [Description("None")]
        None,
        [Description("C#")]
        CSharp,
        [Description("C++")]
        CPlusPlus,
        [Description("D")]
        D,
        [Description("F#")]
        FSharp,
        [Description("Boo")]
        Boo,
        [Description("T-SQL")]
        TSql
    }
}
