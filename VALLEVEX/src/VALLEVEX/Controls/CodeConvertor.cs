using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VALLEVEX.Controls
{
    public class CodeConvertor
    {

        public string StartOfCOde { get { return $"{"#~ALT{-P}C"}"; } }
        public string EndOfCOde { get { return $"{"#~ALT{-P}"}"; } }

        /// <summary>
        /// Puts the text between the start and end markers, as in start marker, text, end marker;
        /// an empty text gives the two markers back to back.
        /// </summary>
        internal string WrapWithMarkers(string text)
        {
            StringBuilder codedText = new StringBuilder();
            codedText.Append(StartOfCOde);
            codedText.Append(text);
            codedText.Append(EndOfCOde);
            return codedText.ToString();
        }

        /// <summary>
        /// Replaces each code of the groups, between its markers, by its value in the RTF text of a
        /// template. RTF writes the markers' braces as \{ and \}, so the codes are looked for in that
        /// form; a code only matches when its markers and text are not split by formatting control
        /// words.
        /// </summary>
        internal string ConvertCodesToValues(string rtfContent, Dictionary<TemplatedReportItemsDecoding.CodePairsGroup, List<CodedPair>> codesCollection)
        {
            foreach (var group in codesCollection)
            {
                foreach (var codedPair in group.Value)
                {
                    string markedCode = WrapWithMarkers(codedPair.Code).Replace("{", "\\{").Replace("}", "\\}");
                    rtfContent = rtfContent.Replace(markedCode, codedPair.Value);
                }
            }
            return rtfContent;
        }

        public CodeConvertor()
        {
        }

    }
}
