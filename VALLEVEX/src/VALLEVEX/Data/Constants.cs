using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALLEVEX.Data
{
    /// <summary>
    /// Fixed names and symbols: the worklist (patients INI) keys and the parts of an exported
    /// report's file name.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Key of the order number in a worklist section.
        /// </summary>
        public const string Order = "Order";

        /// <summary>
        /// Joins the parts of an exported report's file name.
        /// </summary>
        public const string ExportFileNamePartsSeparator = "_";

        public const string ExportFileExtension = ".pdf";

        /// <summary>
        /// Symbols that cannot stand in a file name.
        /// </summary>
        public static readonly IEnumerable<string> IllegalSymbols =
            Path.GetInvalidFileNameChars().Select(c => c.ToString()).ToArray();

        /// <summary>
        /// Replacements made in each name part, in this order: the separator and spaces inside a
        /// part become hyphens, so the parts stay apart.
        /// </summary>
        public static readonly IEnumerable<SubstituteSymbol> SymbolsToSubstitute = new[]
        {
            new SubstituteSymbol(ExportFileNamePartsSeparator, "-"),
            new SubstituteSymbol(" ", "-")
        };
    }

    /// <summary>
    /// A symbol and what it is replaced with.
    /// </summary>
    public class SubstituteSymbol
    {
        public SubstituteSymbol(string symbolFrom, string symbolTo)
        {
            SymbolFrom = symbolFrom;
            SymbolTo = symbolTo;
        }

        public string SymbolFrom { get; private set; }

        public string SymbolTo { get; private set; }
    }
}
