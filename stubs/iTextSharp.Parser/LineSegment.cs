// Stand-in for iTextSharp 5's iTextSharp.text.pdf.parser.LineSegment (see ITextExtractionStrategy.cs).
// Used by src/Applications/RectAndText.cs: a straight line between two points on the page.
namespace iTextSharp.text.pdf.parser
{
    public class LineSegment
    {
        private readonly Vector start;
        private readonly Vector end;

        internal LineSegment(Vector start, Vector end)
        {
            this.start = start;
            this.end = end;
        }

        public Vector GetStartPoint()
        {
            return start;
        }

        public Vector GetEndPoint()
        {
            return end;
        }
    }
}
