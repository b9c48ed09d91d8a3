// Stand-in for iTextSharp 5's iTextSharp.text.pdf.parser.PdfTextExtractor (see ITextExtractionStrategy.cs).
// Used by src/Applications/Print.aspx.cs to read the text of each page of a generated PDF. The real
// class parses the page's content stream itself; this one copies the page out of the LGPL iTextSharp
// PdfReader into a one-page PDF, reads its words and their positions with PdfPig, and feeds them to
// the strategy in the order the page draws them.
using System.IO;
using System.Linq;
using UglyToad.PdfPig.Content;
using PigDocument = UglyToad.PdfPig.PdfDocument;

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            using (var document = PigDocument.Open(CopyPage(reader, pageNumber)))
            {
                foreach (var word in document.GetPage(1).GetWords())
                {
                    strategy.RenderText(ToRenderInfo(word));
                }
            }
            return strategy.GetResultantText();
        }

        private static byte[] CopyPage(PdfReader reader, int pageNumber)
        {
            using (var output = new MemoryStream())
            {
                var document = new Document();
                var copy = new PdfCopy(document, output);
                document.Open();
                copy.AddPage(copy.GetImportedPage(reader, pageNumber));
                document.Close();
                return output.ToArray();
            }
        }

        private static TextRenderInfo ToRenderInfo(Word word)
        {
            var box = word.BoundingBox;
            var first = word.Letters.First();
            var last = word.Letters.Last();
            var baseline = new LineSegment(
                new Vector((float)first.StartBaseLine.X, (float)first.StartBaseLine.Y),
                new Vector((float)last.EndBaseLine.X, (float)last.EndBaseLine.Y));
            var ascent = new LineSegment(
                new Vector((float)box.Left, (float)box.Top),
                new Vector((float)box.Right, (float)box.Top));
            var descent = new LineSegment(
                new Vector((float)box.Left, (float)box.Bottom),
                new Vector((float)box.Right, (float)box.Bottom));
            // A space is about a quarter of the font size in most fonts.
            float spaceWidth = (float)first.PointSize / 4;
            return new TextRenderInfo(word.Text, baseline, ascent, descent, spaceWidth);
        }
    }
}
