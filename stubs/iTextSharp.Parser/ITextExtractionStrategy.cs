// Stand-in for iTextSharp 5's iTextSharp.text.pdf.parser.ITextExtractionStrategy; the LGPL iTextSharp
// served here (iTextSharp.LGPLv2.Core) has no text parser. Used by src/Applications/Print.aspx.cs
// through PdfTextExtractor. A strategy is fed the page's text chunks with their positions and then
// assembles them into the page's text.
namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
        /// <summary>Called by PdfTextExtractor once for each chunk of text on the page.</summary>
        void RenderText(TextRenderInfo renderInfo);

        string GetResultantText();
    }
}
