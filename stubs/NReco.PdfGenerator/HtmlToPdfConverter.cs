// Stand-in for NReco.PdfGenerator's HtmlToPdfConverter, which is not served here.
// Used by src/Applications/Print.aspx.cs to turn the rendered print page into PDF. Like the real
// package, it is a wrapper around the wkhtmltopdf command-line tool: it runs wkhtmltopdf (Debian's
// package), feeds it the HTML on standard input and reads the PDF from standard output.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        private const string ToolName = "wkhtmltopdf";

        public HtmlToPdfConverter()
        {
            Margins = new PageMargins();
            Size = PageSize.Default;
        }

        /// <summary>The wkhtmltopdf binary or the folder holding it; when empty, wkhtmltopdf is looked up on PATH.</summary>
        public string PdfToolPath { get; set; }

        /// <summary>Page margins in millimetres; a null side keeps wkhtmltopdf's default.</summary>
        public PageMargins Margins { get; private set; }

        public PageSize Size { get; set; }

        public byte[] GeneratePdf(string htmlContent)
        {
            var startInfo = new ProcessStartInfo(ResolveToolPath(), BuildArguments())
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Lets Debian's wkhtmltopdf (stock Qt) run without an X display.
            startInfo.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";

            using (var process = Process.Start(startInfo))
            {
                // Read both output streams while writing the input, so that no pipe fills up and blocks.
                var pdf = new MemoryStream();
                Task readPdf = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                Task<string> readErrors = process.StandardError.ReadToEndAsync();

                byte[] html = new UTF8Encoding(false).GetBytes(htmlContent ?? string.Empty);
                try
                {
                    process.StandardInput.BaseStream.Write(html, 0, html.Length);
                    process.StandardInput.Close();
                }
                catch (IOException)
                {
                    // The tool quit without reading its input; its exit code and message tell why.
                }

                Task.WaitAll(readPdf, readErrors);
                process.WaitForExit();
                // wkhtmltopdf exits with 1 when a linked file (stylesheet, image) cannot be loaded, yet
                // still writes the page; HTML read from standard input has no base address, so every
                // relative link fails that way. Such a PDF is kept, as a browser would show the page.
                bool missingResourcesOnly = process.ExitCode == 1
                    && readErrors.Result.Contains("due to network error")
                    && pdf.Length > 0;
                if (process.ExitCode != 0 && !missingResourcesOnly)
                {
                    throw new InvalidOperationException(string.Format(
                        "wkhtmltopdf exited with code {0}: {1}", process.ExitCode, readErrors.Result.Trim()));
                }
                return pdf.ToArray();
            }
        }

        private string ResolveToolPath()
        {
            if (string.IsNullOrEmpty(PdfToolPath))
            {
                return ToolName;
            }
            return Directory.Exists(PdfToolPath) ? Path.Combine(PdfToolPath, ToolName) : PdfToolPath;
        }

        private string BuildArguments()
        {
            var args = new StringBuilder("--quiet --encoding utf-8");
            AddMargin(args, "top", Margins.Top);
            AddMargin(args, "right", Margins.Right);
            AddMargin(args, "bottom", Margins.Bottom);
            AddMargin(args, "left", Margins.Left);
            if (Size != PageSize.Default)
            {
                args.Append(" --page-size ").Append(Size);
            }
            args.Append(" - -");
            return args.ToString();
        }

        private static void AddMargin(StringBuilder args, string side, float? millimetres)
        {
            if (millimetres.HasValue)
            {
                args.AppendFormat(CultureInfo.InvariantCulture, " --margin-{0} {1}mm", side, millimetres.Value);
            }
        }
    }
}
