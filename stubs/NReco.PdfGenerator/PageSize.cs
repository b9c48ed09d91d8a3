// Stand-in for NReco.PdfGenerator's PageSize enum, which is not served here.
// Used through HtmlToPdfConverter.Size in src/Applications/Print.aspx.cs. Each named value is passed
// to wkhtmltopdf as --page-size; Default leaves wkhtmltopdf's own default (A4).
namespace NReco.PdfGenerator
{
    public enum PageSize
    {
        Default,
        Letter,
    }
}
