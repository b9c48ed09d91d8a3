// Part of the stand-in for iTextSharp 5's text parser (see ITextExtractionStrategy.cs): the rule both
// strategies use to join ordered text chunks into text, with a newline where the baseline moves and a
// space where two chunks on a line stand apart by more than half a space.
using System;
using System.Collections.Generic;
using System.Text;

namespace iTextSharp.text.pdf.parser
{
    internal static class TextJoiner
    {
        internal static bool SameLine(TextRenderInfo a, TextRenderInfo b)
        {
            float tolerance = Math.Max(1f, Math.Min(a.Height, b.Height) / 2);
            return Math.Abs(a.BaselineY - b.BaselineY) <= tolerance;
        }

        internal static string Join(IEnumerable<TextRenderInfo> chunks)
        {
            var text = new StringBuilder();
            TextRenderInfo last = null;
            foreach (var chunk in chunks)
            {
                string chunkText = chunk.GetText();
                if (last != null)
                {
                    if (!SameLine(last, chunk))
                    {
                        text.Append('\n');
                    }
                    else if (chunk.StartX - last.EndX > chunk.SpaceWidth / 2
                        && !EndsWithSpace(text) && !chunkText.StartsWith(" "))
                    {
                        text.Append(' ');
                    }
                }
                text.Append(chunkText);
                last = chunk;
            }
            return text.ToString();
        }

        private static bool EndsWithSpace(StringBuilder text)
        {
            return text.Length > 0 && text[text.Length - 1] == ' ';
        }
    }
}
