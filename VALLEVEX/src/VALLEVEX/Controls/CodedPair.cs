/*
 * Holds one template code and the text that replaces it; the int and double constructors turn
 * their value into text once, using ToString with the current culture.
 */
using System;
using System.Runtime.CompilerServices;

namespace VALLEVEX.Controls
{
    public class CodedPair
    {
        public String Value { get; private set; }
        public String Code { get; private set; }


        public CodedPair(String code, String value)
        {
            Code = code;
            Value = value;
        }

        public CodedPair(String code, int value)
        {
            Code = code;
            Value = value.ToString();
        }

        public CodedPair(String code, double value)
        {
            Code = code;
            Value = value.ToString();
        }
    }
}
