/*
 * Trace listener that keeps the most recent completed lines in memory so they can be read back as
 * an array.
 */
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace NormeZa.Last
{
    internal class Tracer : TraceListener
    {
        private readonly List<string> lines = new List<string>();
        private readonly StringBuilder currentLine = new StringBuilder();
        private int maxLines = 2000;
        public int MaxLines
        {
            get { return maxLines; }
            set { maxLines = value; }
        }

        public override void Write(string message) {
            currentLine.Append(message);
        }
        public override void WriteLine(string message)
        {
          lines.Add(currentLine + message);
          currentLine.Length = 0;
          while (lines.Count > 0 && lines.Count > maxLines) {
              lines.RemoveAt(0);
          }
        }

        public string[] GetTrace() {
            return lines.ToArray();
        }
    }
}
