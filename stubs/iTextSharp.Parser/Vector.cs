// Stand-in for iTextSharp 5's iTextSharp.text.pdf.parser.Vector (see ITextExtractionStrategy.cs).
// Used by src/Applications/RectAndText.cs: a point in page space (PDF points, origin at the bottom
// left), read by index with I1 (x) and I2 (y).
namespace iTextSharp.text.pdf.parser
{
    public class Vector
    {
        public const int I1 = 0;
        public const int I2 = 1;

        private readonly float[] values;

        internal Vector(float x, float y)
        {
            values = new[] { x, y };
        }

        public float this[int index]
        {
            get { return values[index]; }
        }
    }
}
