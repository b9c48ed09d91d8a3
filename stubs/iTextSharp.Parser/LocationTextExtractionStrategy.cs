// Stand-in for iTextSharp 5's LocationTextExtractionStrategy (see ITextExtractionStrategy.cs).
// Subclassed by MyLocationTextExtractionStrategy in src/Applications/RectAndText.cs. Unlike the simple
// strategy it puts the chunks in reading order by position: lines from the top of the page down, and
// each line from left to right.
using System;
using System.Collections.Generic;
using System.Linq;

namespace iTextSharp.text.pdf.parser
{
    public class LocationTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly List<TextRenderInfo> chunks = new List<TextRenderInfo>();

        public virtual void RenderText(TextRenderInfo renderInfo)
        {
            chunks.Add(renderInfo);
        }

        public virtual string GetResultantText()
        {
            var lines = new List<List<TextRenderInfo>>();
            foreach (var chunk in chunks.OrderByDescending(c => c.BaselineY))
            {
                var line = lines.LastOrDefault();
                if (line == null || !TextJoiner.SameLine(line[0], chunk))
                {
                    line = new List<TextRenderInfo>();
                    lines.Add(line);
                }
                line.Add(chunk);
            }

            return TextJoiner.Join(lines.SelectMany(l => l.OrderBy(c => c.StartX)));
        }
    }
}
