using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Lifelong.Tests
{
    /// <summary>
    /// The print rules that run without WPF.
    /// </summary>
    public class PrintRuleTests
    {
        private static readonly XNamespace Xps = "http://schemas.microsoft.com/xps/2005/06";
        private static readonly Uri PageUri = new Uri("/Documents/1/Pages/1.fpage", UriKind.Relative);

        /// <summary>
        /// The XPS glyph patch that runs on a print file before it is printed: a run of digits gets
        /// the extra trailing glyph, moved on by its last digit's advance; a run of text is left as
        /// it was.
        /// </summary>
        [Fact]
        public void PatchXPSDocAddsTheTrailingGlyphToDigitRunsOnly()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xps");
            try
            {
                using (Package package = Package.Open(file, FileMode.Create))
                {
                    PackagePart part = package.CreatePart(PageUri, "application/vnd.ms-package.xps-fixedpage+xml");
                    using (Stream stream = part.GetStream())
                        new XElement(Xps + "FixedPage", new XAttribute("Width", 816), new XAttribute("Height", 1056),
                            new XElement(Xps + "Glyphs", new XAttribute("OriginY", 20), new XAttribute("UnicodeString", "1925")),
                            new XElement(Xps + "Glyphs", new XAttribute("OriginY", 40), new XAttribute("UnicodeString", "John")),
                            new XElement(Xps + "Glyphs", new XAttribute("OriginY", 60), new XAttribute("UnicodeString", "12"), new XAttribute("Indices", ",56;,56"))).Save(stream);
                }

                Assembly.Load("LifelongPublisher").GetType("LifelongWpf.Classes.XPSDocPagePatching")
                    .GetMethod("PatchXPSDoc").Invoke(null, new object[] { file });

                using (Package package = Package.Open(file, FileMode.Open, FileAccess.Read))
                using (Stream stream = package.GetPart(PageUri).GetStream(FileMode.Open, FileAccess.Read))
                {
                    XElement[] glyphs = XDocument.Load(stream).Root.Elements(Xps + "Glyphs").ToArray();
                    Assert.Equal("1925a", (string)glyphs[0].Attribute("UnicodeString"));
                    Assert.Equal(";;;,5000;", (string)glyphs[0].Attribute("Indices"));
                    Assert.Equal("John", (string)glyphs[1].Attribute("UnicodeString"));
                    Assert.Null(glyphs[1].Attribute("Indices"));
                    // A last digit that has its own advance takes 5000 in its place.
                    Assert.Equal(",56;,5000;", (string)glyphs[2].Attribute("Indices"));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
