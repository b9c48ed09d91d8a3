// Stand-in for NReco.PdfGenerator's PageMargins, which is not served here.
// Used through HtmlToPdfConverter.Margins in src/Applications/Print.aspx.cs. It holds the page
// margins, in millimetres, that are passed to wkhtmltopdf.
namespace NReco.PdfGenerator
{
    public class PageMargins
    {
        public float? Top { get; set; }

        public float? Right { get; set; }

        public float? Bottom { get; set; }

        public float? Left { get; set; }
    }
}
