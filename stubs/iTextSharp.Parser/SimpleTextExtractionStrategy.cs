// Stand-in for iTextSharp 5's SimpleTextExtractionStrategy (see ITextExtractionStrategy.cs).
// Used by src/Applications/Print.aspx.cs to get each page's text when looking for "{{id}}" anchors.
// It keeps the chunks in the order the page draws them, starting a new line when the baseline moves
// and putting a space between chunks that stand apart.
using System.Collections.Generic;

namespace iTextSharp.text.pdf.parser
{
    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly List<TextRenderInfo> chunks = new List<TextRenderInfo>();

        public virtual void RenderText(TextRenderInfo renderInfo)
        {
            chunks.Add(renderInfo);
        }

        public virtual string GetResultantText()
        {
            return TextJoiner.Join(chunks);
        }
    }
}
