/*
 * Rewrites the Glyphs elements of XPS fixed pages in place. FindGlyphSequence walks the page XML
 * and collects each run of adjacent sibling Glyphs elements. The constructor then either appends
 * an extra, widely spaced character to runs made only of characters in _bugchars (engine 2), or
 * merges runs of matching Glyphs into their first element (any other engine, and the one-argument
 * constructor). PatchXPSDoc opens an XPS package for writing, applies engine 2 to every fixed page
 * part and writes each page back, and the static bDoNotPatch flag lets a caller skip one call to
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Windows;
using XPS = System.Windows.Xps.Packaging;
using System.Xml;
using System.Text;
using System.IO;
using System.Printing;

namespace LifelongWpf.Classes {
    /// <summary>
    /// Fix XML document  to work around WPF XPS issue
    /// </summary>
    internal class XPSDocPagePatching {
        private XmlDocument _xmlDoc;
        /// <summary>
        /// A run is changed by FixDigitsGlyphs only when every character of its UnicodeString is
        /// found in this string.
        /// </summary>
        private static string _bugchars = "!@#$%^&*()_+-=1234567890,.;:'\"";
        /// <summary>
        /// One-shot switch: PatchXPSDoc clears it and returns without patching, so setting it skips
        /// exactly the next call.
        /// </summary>
        public static bool bDoNotPatch = false;

        /// <summary>
        /// Constructor - executes patches
        /// </summary>
        internal XPSDocPagePatching(XmlDocument xmlDoc) {
            _xmlDoc = xmlDoc;
            var gSeq = FindGlyphSequence();
            CombineGlyphSequences(gSeq);
        }

        /// <summary>
        /// Constructor - executes patches depending on setup value
        /// </summary>
        internal XPSDocPagePatching(XmlDocument xmlDoc, int patchEng) {
            _xmlDoc = xmlDoc;
            List<List<XmlNode>> gSeq = null;
            switch (patchEng) {
                case 2:
                    gSeq = FindGlyphSequence();
                    FixDigitsGlyphs(gSeq);
                    break;
                default:
                    gSeq = FindGlyphSequence();
                    CombineGlyphSequences(gSeq);
                    break;
            }
        }

        private void FixDigitsGlyphs(List<List<XmlNode>> gSeq) {
            foreach (var grplist in gSeq) {
                foreach (var xn in grplist) {
                    if (CheckDigitsGlyphs(xn)) {
                        FixDigitsGlyphs(xn);
                    }
                }
            }
        }

        /// <summary>
        /// Gives every character of the run an Indices entry, then appends an 'a' whose preceding
        /// entry carries a large advance. Example: UnicodeString '123' with no Indices gets ';;',
        /// one entry for each of the three characters; the last entry then takes ',5000', giving
        /// ';;,5000;' for '123a'. With Indices ';;,250', the existing ',250' is cut off and
        /// replaced the same way.
        /// </summary>
        private void FixDigitsGlyphs(XmlNode xn) {
            var xunistr = xn.Attributes["UnicodeString"];
            var xindices = xn.Attributes["Indices"];
            var ustr = new System.Text.StringBuilder();
            var idxs = new System.Text.StringBuilder();
            ustr.Append(xunistr.Value);
            if (xindices == null) { // create missing indices attribute
                xindices = _xmlDoc.CreateAttribute("Indices");
                xindices.Value = CreateFullStringIdices(ustr.ToString(), "");
                xn.Attributes.Append(xindices);
            } else {
                xindices.Value = CreateFullStringIdices(ustr.ToString(), xindices.Value);
            }
            // Padding must happen before the append so that ",5000" lands on the last character's
            // entry, and the appended "a" gets the empty entry after it. In XPS Indices syntax,
            // ",5000" leaves the glyph index to the character map and sets an advance width of
            // 5000 hundredths of the em size, which moves the "a" that far on. An advance the last
            // entry already has is replaced, so it doesn't become a third field.
            idxs.Append(xindices.Value);
            string entries = idxs.ToString();
            // Finds the first comma inside the last entry, the one after the last semicolon.
            // Cutting there keeps a glyph index, such as the '17' of '17,250', and drops the
            // advance and any fields after it.
            int comma = entries.IndexOf(',', entries.LastIndexOf(';') + 1);
            if (comma >= 0) idxs.Length = comma;
            idxs.Append(",5000;"); // add additional character to fix printing bug
            ustr.Append("a"); // add additional character to fix printing bug
            xunistr.Value = ustr.ToString();
            xindices.Value = idxs.ToString();
        }

        /// <summary>
        /// A run with no UnicodeString attribute is skipped. An empty UnicodeString passes, since
        /// no character fails the test.
        /// </summary>
        private bool CheckDigitsGlyphs(XmlNode xn) {
            var xunistr = xn.Attributes["UnicodeString"];
            if (xunistr != null) {
                string unistr = xunistr.Value;
                for (int idx = 0; idx < unistr.Length; idx++) {
                    if (_bugchars.IndexOf(unistr[idx]) < 0) {
                        return false;
                    }
                }
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// "fix" XML document by combining glyph sequences
        /// XPS printing framework prints only first Glyph object per glyph sequence
        /// </summary>
        private void CombineGlyphSequences(List<List<XmlNode>> gSeq) {
            // Each group holds Glyphs siblings of a single parent, which CombineGroup relies on
            // when it removes the merged elements from the first element's parent.
            foreach (var grplist in gSeq) {
                CombineGlyphSequenceB(grplist);
            }
        }

        private void CombineGlyphSequence(List<XmlNode> gSeq) {
            var cmi = new List<string>();
            var csg = new List<XmlNode>();
            bool bMatch = false;
            cmi.Add("OriginY");
            cmi.Add("FontRenderingEmSize");
            cmi.Add("FontUri");
            cmi.Add("Fill");
            foreach (var xn in gSeq) {
                if (csg.Count > 0) {
                    bMatch = true;
                    foreach (var cmip in cmi) {
                        var xat = xn.Attributes[cmip];
                        var csga = csg[0].Attributes[cmip];
                        if (xat != null && csga != null && xat.Value != csga.Value) {
                            bMatch = false;
                        }
                    }
                    if (bMatch) {
                        csg.Add(xn);
                    } else {
                        CombineGroup(csg);
                        csg = new List<XmlNode>();
                        csg.Add(xn);
                    }
                } else {
                    csg.Add(xn);
                }
            }
            if (csg.Count > 1) {
                CombineGroup(csg);
            }
        }

        /// <summary>
        /// Splits one run of adjacent Glyphs into consecutive groups and merges each. A node joins
        /// the current group when its OriginY, FontRenderingEmSize, FontUri and Fill equal those of
        /// the group's first node, and an attribute missing on either side counts as equal. If the
        /// first node has Indices, a node without them starts a new group. A group closed by a
        /// mismatch is merged even when it holds one node, which leaves that node as it was; the
        /// last group is merged only when it has two or more nodes.
        /// </summary>
        private void CombineGlyphSequenceB(List<XmlNode> gSeq) {
            var cmi = new List<string>();
            var csg = new List<XmlNode>();
            bool bMatch = false, bIdx = false;
            cmi.Add("OriginY");
            cmi.Add("FontRenderingEmSize");
            cmi.Add("FontUri");
            cmi.Add("Fill");
            foreach (var xn in gSeq) {
                if (csg.Count > 0) {
                    bMatch = true;
                    bIdx = csg[0].Attributes["Indices"] != null;
                    foreach (var cmip in cmi) {
                        var xat = xn.Attributes[cmip];
                        var csga = csg[0].Attributes[cmip];
                        if (xat != null && csga != null && xat.Value != csga.Value) {
                            bMatch = false;
                        }
                    }
                    if (bIdx && bMatch) {
                        bMatch = xn.Attributes["Indices"] != null;
                    }
                    if (bMatch) {
                        csg.Add(xn);
                    } else {
                        CombineGroup(csg);
                        csg = new List<XmlNode>();
                        csg.Add(xn);
                    }
                } else {
                    csg.Add(xn);
                }
            }
            if (csg.Count > 1) {
                CombineGroup(csg);
            }
        }

        /// <summary>
        /// Joins the UnicodeString values, with one space between them, into the first node and
        /// removes the other nodes. Each node's Indices are placed at the character offset where
        /// its text starts in the joined string, which is why unstr is taken after the separating
        /// space but before the node's own text. The joined Indices are written only if the first
        /// node already has an Indices attribute.
        /// </summary>
        private void CombineGroup(List<XmlNode> groupxn) {
            bool bfirst = true, bAttIndices = false;
            StringBuilder ustr = new StringBuilder();
            StringBuilder indices = new System.Text.StringBuilder();
            foreach (XmlNode xn in groupxn) {
                if (bfirst) {
                    bfirst = false;
                } else {
                    ustr.Append(" ");
                }
                var unstr = ustr.ToString();
                ustr.Append(xn.Attributes["UnicodeString"].Value);
                if (xn.Attributes["Indices"] != null) {
                    bAttIndices = true;
                    FillIndices(unstr, indices, xn.Attributes["Indices"].Value);
                }
            }
            groupxn[0].Attributes["UnicodeString"].Value = ustr.ToString();
            if (bAttIndices && groupxn[0].Attributes["Indices"] != null) {
                groupxn[0].Attributes["Indices"].Value = indices.ToString();
            }
            XmlNode xpn = groupxn[0].ParentNode;
            bfirst = true;
            foreach (XmlNode xn in groupxn) {
                if (bfirst) {
                    bfirst = false;
                } else {
                    xpn.RemoveChild(xn);
                }
            }
        }

        private void FillIndices(StringBuilder srcString, StringBuilder indicesString, string indicesAppend) {
            FillIndices(srcString.ToString(), indicesString, indicesAppend);
        }

        /// <summary>
        /// Pads indicesString with empty entries up to the length of srcString, then adds
        /// indicesAppend as the next entries. Example: after 'AB' with Indices '5;6', the next node
        /// 'CD' with '7;8' sees srcString 'AB ' (3 characters) and one semicolon. It adds one ';'
        /// and then ';7;8', giving '5;6;;7;8', with entries for A, B, the space, C and D. A node
        /// with no Indices adds nothing, and the next node's padding covers its characters.
        /// </summary>
        private void FillIndices(string srcString, StringBuilder indicesString, string indicesAppend) {
            if (String.IsNullOrEmpty(indicesAppend)) { return; }
            int srcLen = srcString.Length;
            int sipCount = 0;
            string iStr = indicesString.ToString();
            for (int sip = 0; sip < iStr.Length; sip++) {
                if (iStr[sip] == ';') {
                    sipCount++;
                }
            }
            for (int sip = 0; sip < (srcLen - sipCount - 1); sip++) {
                indicesString.Append(";");
            }
            if (srcLen > 0) {
                indicesString.Append(";" + indicesAppend);
            } else {
                indicesString.Append(indicesAppend);
            }
        }

        /// <summary>
        /// Returns srcindices padded with semicolons to one entry per character of srcstring, or
        /// null for an empty srcstring. srcindices must not be null, since its length is read.
        /// Entries already present beyond the string's length are kept as they are.
        /// </summary>
        private string CreateFullStringIdices(string srcstring, string srcindices) {
            string indices = "";
            if (String.IsNullOrEmpty(srcstring)) { return null; }
            if (!String.IsNullOrEmpty(srcindices)) {
                indices = srcindices;
            }
            int srcLen = srcstring.Length;
            int sipCount = 0;
            string iStr = srcindices;
            for (int sip = 0; sip < iStr.Length; sip++) {
                if (iStr[sip] == ';') {
                    sipCount++;
                }
            }
            for (int sip = 0; sip < (srcLen - sipCount - 1); sip++) {
                indices = indices + ";";
            }
            return indices;
        }

        /// <summary>
        /// Helper function to find and group adjucient Glyph sequences
        /// </summary>
        private List<List<XmlNode>> FindGlyphSequence() {
            int i = 0;
            List<List<XmlNode>> lglyphs = new List<List<XmlNode>>();
            List<XmlNode> lcurnode = new List<XmlNode>();
            List<XmlNode> lnotglyph = new List<XmlNode>();
            // Find all adjacent Glyph subnode groups for each node in the document
            foreach (XmlNode xDocNode in _xmlDoc.ChildNodes) {
                if (xDocNode.Name == "Glyphs") {
                    lcurnode.Add(xDocNode);
                } else {
                    lnotglyph.Add(xDocNode);
                    if (lcurnode.Count > 0) {
                        lglyphs.Add(lcurnode);
                        lcurnode = new List<XmlNode>();
                    }
                }
            }
            if (lcurnode.Count > 0) {
                lglyphs.Add(lcurnode);
                lcurnode = new List<XmlNode>();
            }
            // find Glyph substructure
            for (; i < lnotglyph.Count; i++) {
                foreach (XmlNode xDocSubNode in lnotglyph[i].ChildNodes) {
                    if (xDocSubNode.Name == "Glyphs") {
                        lcurnode.Add(xDocSubNode);
                    } else {
                        if (lcurnode.Count > 0) {
                            lglyphs.Add(lcurnode);
                            lcurnode = new List<XmlNode>();
                        }
                        lnotglyph.Add(xDocSubNode);
                    }
                }
                if (lcurnode.Count > 0) {
                    lglyphs.Add(lcurnode);
                    lcurnode = new List<XmlNode>();
                }
            }
            return lglyphs;
        }
        /// <summary>
        /// Patch xps document
        /// </summary>
        public static void PatchXPSDoc(string filename) {
            if (bDoNotPatch) {
                bDoNotPatch = false;
                return;
            }
            // Only parts whose content type contains 'fixedpage+xml' hold page markup. Each one is
            // loaded, patched in memory with engine 2, and saved back into the same part stream
            // from its start. Closing the package writes the changed parts to the file.
            Package package = Package.Open(filename, FileMode.Open, FileAccess.ReadWrite);
            foreach (PackagePart part in package.GetParts()) {
                    if (part.ContentType.Contains("fixedpage+xml")) {
                    using (Stream s = part.GetStream(FileMode.Open, FileAccess.ReadWrite)) {
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.Load(s);
                        s.Seek(0, SeekOrigin.Begin);
                        new XPSDocPagePatching(xmldoc, 2);
                        // truncate file
                        s.SetLength(xmldoc.InnerXml.Length);
                        xmldoc.Save(s);
                    }
                }
            }
            package.Close();
        }
    }
}
