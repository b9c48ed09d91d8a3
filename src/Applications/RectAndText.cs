using iTextSharp.text;
using iTextSharp.text.pdf.parser;
using System.Collections.Generic;

namespace ZalmeTra.App.Applications
{
    public class RectAndText
    {
        public iTextSharp.text.Rectangle Rect;
        public string Text;

        public RectAndText(iTextSharp.text.Rectangle rect, string text)
        {
            Rect = rect;
            Text = text;
        }
    }

    /// <summary>
    /// Text extraction strategy that also records where each chunk of text lies on the page.
    /// </summary>
    public class MyLocationTextExtractionStrategy : iTextSharp.text.pdf.parser.LocationTextExtractionStrategy
    {
        // HOLD ALL OF OUR DATA
        public List<RectAndText> myPoints = new List<RectAndText>();

        // automatically called for each chunk of text in the PDF
        public override void RenderText(TextRenderInfo renderInfo)
        {
            // The base call still runs, so the ordinary extracted text stays available alongside
            // the positions.
            base.RenderText(renderInfo);

            // get the bounding box for the chunk of text
            var bottomLeft = renderInfo.GetDescentLine().GetStartPoint();
            var topRight = renderInfo.GetAscentLine().GetEndPoint();

            // create a rectangle from that bounding box
            Rectangle rect = new Rectangle(bottomLeft[Vector.I1], bottomLeft[Vector.I2], topRight[Vector.I1], topRight[Vector.I2]);

            // add this to our main collection
            myPoints.Add(new RectAndText(rect, renderInfo.GetText()));
        }
    }
}
