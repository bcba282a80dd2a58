// Stand-in for the PDFsharp XPS converter library (PdfSharp.Xps.XpsConverter): each page of an XPS document is rendered
// by WPF to an image, and PDFsharp writes the images as the pages of a PDF file of the same page sizes.
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        /// <summary>
        /// Resolution of the page images; WPF lays pages out at 96 units per inch.
        /// </summary>
        private const double ImageDpi = 192;

        /// <summary>
        /// Writes the pages of document number docIndex of the XPS file (its first document is 0) to a new PDF file.
        /// Must run on a WPF (STA) thread.
        /// </summary>
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            using (var xps = new XpsDocument(xpsFilename, FileAccess.Read))
            using (var pdf = new PdfDocument())
            {
                DocumentReference reference = xps.GetFixedDocumentSequence().References[docIndex];
                DocumentPaginator paginator = reference.GetDocument(false).DocumentPaginator;
                for (int i = 0; i < paginator.PageCount; i++)
                {
                    using (DocumentPage page = paginator.GetPage(i))
                    {
                        AddPage(pdf, page);
                    }
                }
                pdf.Save(pdfFilename);
            }
        }

        private static void AddPage(PdfDocument pdf, DocumentPage page)
        {
            Size size = page.Size;
            PdfPage pdfPage = pdf.AddPage();
            pdfPage.Width = XUnit.FromPoint(size.Width * 72 / 96);
            pdfPage.Height = XUnit.FromPoint(size.Height * 72 / 96);

            var bitmap = new RenderTargetBitmap(
                (int)(size.Width * ImageDpi / 96), (int)(size.Height * ImageDpi / 96), ImageDpi, ImageDpi, PixelFormats.Pbgra32);
            var paper = new DrawingVisual();
            using (DrawingContext context = paper.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, new Rect(size));
            }
            bitmap.Render(paper);
            bitmap.Render(page.Visual);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                using (XImage image = XImage.FromStream(stream))
                using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                {
                    graphics.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                }
            }
        }
    }
}
