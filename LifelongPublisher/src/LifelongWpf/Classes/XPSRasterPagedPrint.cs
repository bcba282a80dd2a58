/*
 * Prints an XPS file as raster images instead of vector pages. Each page is rendered at _rasterDpi
 * into a Zip-compressed TIFF, written to the shared static stream _msGlobal, which is backed by
 * the file fmm.dat. GetPage then decodes that TIFF into an Image on a Canvas for WPF paginated
 * printing, while PrintPage draws it onto a System.Drawing page for a PrintDocument. A page must
 * be rendered before each read of _msGlobal, since every page overwrites it from the start.
 * _msGlobal and _pagePrint are static and shared by all instances, and Dispose releases the
 * stream, deletes fmm.dat and closes the XPS document.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using System.Printing;
using System.Windows.Xps;

namespace LifelongWpf.Classes {
    /// <summary>
    /// A stream that forwards every overridden member to a FileStream on fmm.dat, which is created
    /// or truncated in the current directory when the instance is built, so rendered pages are held
    /// on disk.
    /// </summary>
    public sealed class ManualMemoryStream : MemoryStream {
        #region Fields

        private readonly FileStream fs = new FileStream("fmm.dat", FileMode.Create);

        #endregion

        #region Properties

        public override bool CanRead {
            get { return fs.CanRead; }
        }

        public override bool CanSeek {
            get { return fs.CanSeek; }
        }

        public override bool CanWrite {
            get { return fs.CanWrite; }
        }

        public override long Length {
            get { return fs.Length;  }
        }

        public override long Position {
            get { return fs.Position; }
            set { fs.Position = value; }
        }

        #endregion

        #region Methods

        public override void Flush()
        {
            fs.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count){
            return fs.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin){
            return fs.Seek(offset, origin);
        }

        public override void SetLength(long value){
            fs.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count){
            fs.Write(buffer, offset, count);
        }

        /// <summary>
        /// Flushes and rewinds instead of closing, so a consumer that disposes the stream leaves it
        /// open and readable from the start; only ManualDispose closes the file.
        /// </summary>
        protected override void Dispose(bool disposing){
            fs.Flush();
            fs.Seek(0, SeekOrigin.Begin);
        }

        public void ManualDispose(){
            fs.Dispose();
            base.Dispose(true);
        }
        #endregion
    }

    public class XPSRasterPagedPrint : DocumentPaginator, IDisposable {
        #region Fields
        private static bool _saveTifToFile = false;
        private XpsDocument _xpsDocument;
        private FixedDocumentSequence _fixDocSeq;
        private List<DocumentPage> _printedPages;
        /// <summary>
        /// Index of the next page that PrintPage renders; every constructor resets it to 0.
        /// </summary>
        private static int _pagePrint = 0;

        public static bool _printRasterized = false;
        /// <summary>
        /// The rendering scale is _rasterDpi / 96, so 600 draws each device-independent unit as
        /// 6.25 pixels.
        /// </summary>
        public static double _rasterDpi = 600;
        private static ManualMemoryStream _msGlobal = null;
        private string _xpsFile;
        private bool _xpsFileExist = false;
        #endregion Fields

        #region Properties

        public override bool IsPageCountValid {
            get {
                return _xpsFileExist && _xpsDocument != null;
            }
        }
        public override int PageCount {
            get {
                if (!_xpsFileExist || _fixDocSeq == null) {
                    return 0;
                } else {
                    return _fixDocSeq.DocumentPaginator.PageCount;
                }
            }
        }

        /// <summary>
        /// With no XPS file this returns a fixed fallback size; otherwise it reads the size of page
        /// 0 on each get.
        /// </summary>
        public override Size PageSize {
            get {
                if (!_xpsFileExist) { return new Size(806.4, 1140.48); }
                return _fixDocSeq.DocumentPaginator.GetPage(0).Size;
            }
            set {
                throw new NotSupportedException();
            }
        }

        public override IDocumentPaginatorSource Source {
            get {
                return null;
            }
        }

        #endregion Properties
        /// <summary>
        /// The document is opened read-only, and only when the file exists. Otherwise the paginator
        /// reports no pages and an invalid page count, and PrintPage cancels.
        /// </summary>
        public XPSRasterPagedPrint(string xpsFile) {
            _xpsFile = xpsFile;
            _xpsFileExist = File.Exists(_xpsFile);
            _printedPages = new List<DocumentPage>();
            if (_xpsFileExist) {
                // Open the resulting xps document.
                _xpsDocument = new XpsDocument(_xpsFile, System.IO.FileAccess.Read);
                // Get the document sequence
                _fixDocSeq = _xpsDocument.GetFixedDocumentSequence();
            }
            _pagePrint = 0;
        }

        /// <summary>
        /// Renders the page into _msGlobal first, then decodes that TIFF and places it on a Canvas.
        /// The Image is stretched to docp.Size, so the high-dpi bitmap fills exactly the page area.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber) {
            RenderTifPageToSharedStream(_xpsDocument, _fixDocSeq, _rasterDpi, pageNumber);
            DocumentPage pageImg;
            ImageSource img;
            ManualMemoryStream ms = _msGlobal;
            DocumentPage docp = _fixDocSeq.DocumentPaginator.GetPage(pageNumber);
            // docp is disposed in the finally block, once its size, bleed box and content box have
            // been copied into the new page.
            try {
                Canvas canvasPage = new Canvas();
                // With BitmapCacheOption.OnLoad, the frame reads all its pixels from ms here, so
                // a later page rendered into _msGlobal does not change this one.
                img = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                Image imgPage = new Image();
                imgPage.Source = img;
                imgPage.Width = docp.Size.Width;
                imgPage.Height = docp.Size.Height;
                imgPage.SetValue(Canvas.LeftProperty, 0.0d);
                imgPage.SetValue(Canvas.TopProperty, 0.0d);
                canvasPage.Children.Add(imgPage);
                canvasPage.Measure(docp.Size);
                canvasPage.Arrange(new Rect(new Point(), docp.Size));
                pageImg = new DocumentPage(canvasPage, docp.Size, docp.BleedBox, docp.ContentBox);
                // Keeps only recent pages alive until ClearBuffers runs. With three held, two are
                // dropped before the add, so the count cycles 1, 2, 3, 2, 3, 2 and never exceeds
                // three.
                if (_printedPages.Count > 2) {
                    _printedPages.RemoveRange(0, 2);
                }
                _printedPages.Add(pageImg);
            } finally {
                if (docp != null) {
                    docp.Dispose();
                }
            }
            return pageImg;
        }

        private IList<byte[]> GetJpegPagesFromXps(string xXpsFileName, double targetDPI) {
            double scale = targetDPI / 96.0;
            using (XpsDocument xpsDoc = new XpsDocument(xXpsFileName, FileAccess.Read)) {
                FixedDocumentSequence docSeq = xpsDoc.GetFixedDocumentSequence();
                List<byte[]> pagesList = new List<byte[]>();
                for (int pagenum = 0; pagenum < docSeq.DocumentPaginator.PageCount; pagenum++) {
                    using (DocumentPage page = docSeq.DocumentPaginator.GetPage(pagenum)) {
                        RenderTargetBitmap bmp = new RenderTargetBitmap((int)(page.Size.Width * scale), (int)(page.Size.Height * scale), 96 * scale, 96 * scale, PixelFormats.Default);
                        bmp.Render(page.Visual);
                        JpegBitmapEncoder jpgenc = new JpegBitmapEncoder();
                        jpgenc.QualityLevel = 100;
                        jpgenc.Frames.Add(BitmapFrame.Create(bmp));
                        byte[] jpegimg;
                        using (MemoryStream jpgms = new MemoryStream()) {
                            jpgenc.Save(jpgms);
                            jpgms.Seek(0, SeekOrigin.Begin);
                            jpegimg = jpgms.GetBuffer();
                        }
                        pagesList.Add(jpegimg);
                    }
                }
                xpsDoc.Close();
                return pagesList.ToArray();
            }
        }

        private byte[] GetTifPageFromXps(string xXpsFileName, double targetDPI, int pageNum) {
            return GetTifPageFromXps(_xpsDocument, _fixDocSeq, targetDPI, pageNum);
        }

        private byte[] GetTifPageFromXps(XpsDocument xpsDoc, FixedDocumentSequence docSeq, double targetDPI, int pageNum) {
            double scale = targetDPI / 96.0;
            byte[] tifimg;
            using (DocumentPage page = docSeq.DocumentPaginator.GetPage(pageNum)) {
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)(page.Size.Width * scale), (int)(page.Size.Height * scale), 96 * scale, 96 * scale, PixelFormats.Default);
                bmp.Render(page.Visual);
                TiffBitmapEncoder tifenc = new TiffBitmapEncoder();
                tifenc.Compression = TiffCompressOption.Zip;
                tifenc.Frames.Add(BitmapFrame.Create(bmp));
                using (MemoryStream tifms = new MemoryStream()) {
                    tifenc.Save(tifms);
                    tifms.Seek(0, SeekOrigin.Begin);
                    tifimg = tifms.GetBuffer();
                    if (_saveTifToFile) {
                        File.WriteAllBytes(@"c:\Temp\llpTiff.tif", tifimg);
                    }
                }
            }
            return tifimg;
        }

        /// <summary>
        /// Rewinds _msGlobal before saving so that each page overwrites the stream from the start,
        /// and rewinds again after so that readers begin at the TIFF header. The stream is created
        /// on first use and then reused by every page and every instance.
        /// </summary>
        private void RenderTifPageToSharedStream(XpsDocument xpsDoc, FixedDocumentSequence docSeq, double targetDPI, int pageNum) {
            double scale = targetDPI / 96.0;
            using (DocumentPage page = docSeq.DocumentPaginator.GetPage(pageNum)) {
                // The bitmap size is the page size times the scale, truncated: 806.4 x 6.25 gives
                // 5040 pixels. The dpi passed, 96 x scale, makes the bitmap report the page's own
                // size in device-independent units.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)(page.Size.Width * scale), (int)(page.Size.Height * scale), 96 * scale, 96 * scale, PixelFormats.Default);
                bmp.Render(page.Visual);
                TiffBitmapEncoder tifenc = new TiffBitmapEncoder();
                tifenc.Compression = TiffCompressOption.Zip;
                tifenc.Frames.Add(BitmapFrame.Create(bmp));
                if (_msGlobal == null) {
                    _msGlobal = new ManualMemoryStream();
                }
                _msGlobal.Seek(0, SeekOrigin.Begin);
                tifenc.Save(_msGlobal);
                _msGlobal.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Handles one PrintDocument page: it renders page _pagePrint, draws it at the top-left of
        /// e.Graphics and advances the counter. HasMorePages stays true while pages remain; with
        /// three pages, the counter moves to 1 and 2 with more pages to come, and to 3 without.
        /// </summary>
        public void PrintPage(object sender, PrintPageEventArgs e) {
            // Without the XPS file there is no page to print, so the job is cancelled.
            if (!_xpsFileExist) {
                e.Cancel = true;
                return;
            }
            RenderTifPageToSharedStream(_xpsDocument, _fixDocSeq, _rasterDpi, _pagePrint);
            using (System.Drawing.Image pageImage = System.Drawing.Image.FromStream(_msGlobal)) {
                e.Graphics.DrawImage(pageImage, new System.Drawing.PointF(0, 0));
            }
            if (PageCount > ++_pagePrint) {
                e.HasMorePages = true;
            } else {
                e.HasMorePages = false;
            }
        }

        /// <summary>
        /// Disposes each retained page and removes it from the front until the list is empty.
        /// </summary>
        private void ClearBuffers() {
            while (_printedPages.Any()) {
                DocumentPage page = _printedPages[0];
                page.Dispose();
                _printedPages.Remove(page);
            }
        }

        /// <summary>
        /// The shared stream is closed before fmm.dat is deleted, since the file cannot be deleted
        /// while the FileStream holds it open. Setting _msGlobal to null makes the next render
        /// create a new stream, and because the stream is static, this also ends it for every other
        /// instance.
        /// </summary>
        public void Dispose() {
            if(_msGlobal != null) {
                _msGlobal.ManualDispose();
                _msGlobal = null;
            }
            File.Delete("fmm.dat");
            ClearBuffers();
            if (_xpsDocument != null) {
                _fixDocSeq = null;
                _xpsDocument.Close();
            }
            GC.Collect();
        }
    }
}
