// Stand-in for the XPS-to-PDF converter program (Xps2Pdf.exe, a Ghostscript-style command line) that PrintPDFCommand
// runs beside the program: "-sDEVICE=pdfwrite -sOutputFile=<pdf> -dNOPAUSE <xps>" writes the pages of the XPS file to
// the PDF file, through PdfSharp.Xps.
using System;

namespace Xps2Pdf
{
    public static class Program
    {
        /// <summary>
        /// Options other than -sOutputFile (the device, -dNOPAUSE) change nothing here. Returns 0 once the PDF is
        /// written, 1 when the files are not named.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            string pdfFile = null, xpsFile = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-sOutputFile=", StringComparison.OrdinalIgnoreCase))
                    pdfFile = arg.Substring("-sOutputFile=".Length).Trim('"');
                else if (!arg.StartsWith("-"))
                    xpsFile = arg;
            }
            if (pdfFile == null || xpsFile == null)
            {
                Console.Error.WriteLine("Usage: Xps2Pdf -sDEVICE=pdfwrite -sOutputFile=<pdf> -dNOPAUSE <xps>");
                return 1;
            }
            PdfSharp.Xps.XpsConverter.Convert(xpsFile, pdfFile, 0);
            return 0;
        }
    }
}
