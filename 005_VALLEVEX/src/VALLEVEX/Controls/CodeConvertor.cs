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

        public CodeConvertor()
        {
        }

    }
}
