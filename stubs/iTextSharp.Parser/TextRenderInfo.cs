// Stand-in for iTextSharp 5's iTextSharp.text.pdf.parser.TextRenderInfo (see ITextExtractionStrategy.cs).
// Used by src/Applications/RectAndText.cs to read a text chunk and its box. It describes one chunk of
// text on a page: the text and the lines along the top (ascent) and bottom (descent) of its glyphs.
namespace iTextSharp.text.pdf.parser
{
    public class TextRenderInfo
    {
        private readonly string text;
        private readonly LineSegment baseline;
        private readonly LineSegment ascentLine;
        private readonly LineSegment descentLine;

        internal TextRenderInfo(string text, LineSegment baseline, LineSegment ascentLine, LineSegment descentLine, float spaceWidth)
        {
            this.text = text;
            this.baseline = baseline;
            this.ascentLine = ascentLine;
            this.descentLine = descentLine;
            SpaceWidth = spaceWidth;
        }

        public string GetText()
        {
            return text;
        }

        public LineSegment GetAscentLine()
        {
            return ascentLine;
        }

        public LineSegment GetDescentLine()
        {
            return descentLine;
        }

        internal float StartX
        {
            get { return baseline.GetStartPoint()[Vector.I1]; }
        }

        internal float EndX
        {
            get { return baseline.GetEndPoint()[Vector.I1]; }
        }

        internal float BaselineY
        {
            get { return baseline.GetStartPoint()[Vector.I2]; }
        }

        internal float Height
        {
            get { return ascentLine.GetStartPoint()[Vector.I2] - descentLine.GetStartPoint()[Vector.I2]; }
        }

        /// <summary>Roughly the width of a space in the chunk's font, in page units.</summary>
        internal float SpaceWidth { get; private set; }
    }
}
