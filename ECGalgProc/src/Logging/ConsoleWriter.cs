/*
 * Writes strings to the process console. Each string is wrapped through a format string from the
 * resource table, with the current job id as the first argument and the text as the second. The
 * console writer is captured once, at construction.
 */
using System;
using System.IO;
using System.Text;

namespace Logging
{
    class ConsoleWriter : TextWriter
    {
        TextWriter writer;

        public override Encoding Encoding { get { return new ASCIIEncoding(); } }

        public ConsoleWriter()
        {
            writer = Console.Out;
        }

        public override void WriteLine(string o) { writer.WriteLine(string.Format(f.ResourceTable.ne(0), (object)App.Host.Program.JobId, o)); }

        public override void Write(string o) { writer.Write(string.Format(f.ResourceTable.ne(0), (object)App.Host.Program.JobId, o)); }
    }
}
