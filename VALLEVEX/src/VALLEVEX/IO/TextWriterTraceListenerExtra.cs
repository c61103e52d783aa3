using System;
using System.Diagnostics;
using System.IO;

using System.Windows;

namespace VALLEVEX.IO
{
    /// <summary>
    /// Extra class to write debug lines prefixed with the time. 
    /// </summary>
    public class TextWriterTraceListenerExtra : TextWriterTraceListener
    {
        /// <summary>
        /// Constructors
        /// </summary>
        public TextWriterTraceListenerExtra()
            : base()
        {

        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="stream"></param>
        public TextWriterTraceListenerExtra(Stream stream)
            : base(stream)
        {

        }


        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="path"></param>
        public TextWriterTraceListenerExtra(string path)
            : base(path)
        {

        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="writer"></param>
        public TextWriterTraceListenerExtra(TextWriter writer)
            : base(writer)
        {

        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="name"></param>
        public TextWriterTraceListenerExtra(Stream stream, string name)
            : base(stream, name)
        {

        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        public TextWriterTraceListenerExtra(string path, string name)
            : base(path, name)
        {

        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="name"></param>
        public TextWriterTraceListenerExtra(TextWriter writer, string name)
            : base(writer, name)
        {

        }

        /// <summary>
        /// Writes the message to log.
        /// </summary>
        /// <param name="message"></param>
        public override void WriteLine(string message)
        {
            // With indentation off, the timestamp is written at the very start of the line.
            this.NeedIndent = false;

            // The time format follows the current culture. The trailing space separates it from
            // the message.
            Write(DateTime.Now.ToLongTimeString() + " ");

            // Turning indentation back on places the indent between the timestamp and the message.
            this.NeedIndent = true;

            base.WriteLine(message);
        }
    }
}
