/*
 * Maps a language letter to the keywords coloured for that language, as sets built once when the
 * class is first used. Each list is one space-separated string that Split cuts and Set turns into
 * a HashSet; the 't' list is built directly as a case-insensitive set. For is the only way out: it
 * hands back the stored set for a known letter and a new empty set otherwise.
 */
using System;
using System.Collections.Generic;

namespace BraroRen.TypograFixImpl
{
    /// <summary>
    /// The keywords that CodeFormat colours, a short list per language, keyed by the language's
    /// code block letter.
    /// </summary>
    internal static class Keywords
    {
        /// <summary>
        /// The initializer calls Add, so a letter listed twice throws during type initialization
        /// and leaves the class unusable. Only 't' ignores case, so For('t') matches "SELECT" as
        /// well as "select", while For('#') matches "class" but not "Class".
        /// </summary>
        private static readonly Dictionary<char, HashSet<string>> lists = new Dictionary<char, HashSet<string>>
        {
            {'#', Set("abstract as base bool break byte case catch char class const continue decimal default delegate do double else enum event false finally float for foreach if in int interface internal is lock long namespace new null object out override private protected public readonly ref return sealed short static string struct switch this throw true try typeof uint ulong using var virtual void while")},
            {'+', Set("auto bool break case catch char class const continue default delete do double else enum explicit false float for friend if inline int long namespace new nullptr operator private protected public return short signed sizeof static struct switch template this throw true try typedef typename union unsigned using virtual void volatile while")},
            {'d', Set("abstract alias auto bool break byte case cast catch char class const continue default delegate do double else enum false final float for foreach if immutable import in int interface long module new null out override private protected public real return short static string struct super switch this throw true try typeof uint ulong void while")},
            {'f', Set("abstract and as base begin class default do done downcast else end exception false for fun function if in inherit interface lazy let match member module mutable namespace new null of open or override private public rec return static struct then to true try type upcast use val when while with yield")},
            {'b', Set("and as break callable class constructor def do elif else ensure enum except false for from get if import in interface internal is isa not null of or pass private protected public raise return self set static struct super then true try typeof unless virtual while yield")},
            {'t', new HashSet<string>(Split("add alter and as asc begin between by case create declare delete desc distinct drop else end exec exists from function group having if in index inner insert into is join key left like not null on or order outer primary procedure return right select set table then top transaction union unique update values view when where while with"), StringComparer.OrdinalIgnoreCase)},
        };

        private static string[] Split(string words)
        {
            // Cuts at every single space, so two spaces in a row would put an empty word in the
            // set.
            return words.Split(' ');
        }

        private static HashSet<string> Set(string words)
        {
            // Uses the default comparer, so matching is case-sensitive, and a word listed twice is
            // kept once.
            return new HashSet<string>(Split(words));
        }

        /// <summary>
        /// Empty for a language without colours.
        /// </summary>
        public static HashSet<string> For(char language)
        {
            HashSet<string> set;
            // A known letter gives the set stored in the table, shared by every caller, so adding
            // to it changes later lookups. An unknown letter gets a new empty set on each call.
            return lists.TryGetValue(language, out set) ? set : new HashSet<string>();
        }
    }
}
