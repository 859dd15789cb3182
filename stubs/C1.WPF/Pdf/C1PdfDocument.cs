// Stand-in for ComponentOne's C1.WPF.Pdf (C1PdfDocument, not available), written from RalveZa.UI's callers
// (PdfReport.cs). The document is built and written with PDFsharp: pages of the paper size chosen, text, and the
// WPF bitmaps the report passes (encoded to PNG in memory and drawn as PDF images). Units are points (1/72 inch).
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace C1.WPF.Pdf
{
    /// <summary>
    /// Paper sizes a document can be made of.
    /// </summary>
    public enum PaperKind
    {
        /// <summary>11 x 17 inches.</summary>
        Tabloid
    }

    /// <summary>
    /// How the document's content streams are compressed.
    /// </summary>
    public enum CompressionLevel
    {
        NoCompression
    }

    /// <summary>
    /// Quality of the images put in the document (they are stored losslessly from PNG data).
    /// </summary>
    public enum ImageQuality
    {
        High
    }

    /// <summary>
    /// Where an image is placed in the rectangle it is drawn into.
    /// </summary>
    public enum ContentAlignment
    {
        TopCenter
    }

    /// <summary>
    /// A font: family name and size in points.
    /// </summary>
    public class Font
    {
        public Font(string fontName, double emSize)
        {
            Name = fontName;
            Size = emSize;
        }

        public string Name { get; }

        public double Size { get; }

        internal XFont ToXFont()
        {
            return new XFont(Name, Size);
        }
    }

    /// <summary>
    /// Alignment of a text in the rectangle it is drawn into.
    /// </summary>
    public class StringFormat
    {
        public HorizontalAlignment Alignment { get; set; }

        public VerticalAlignment LineAlignment { get; set; }

        internal XStringFormat ToXStringFormat()
        {
            return new XStringFormat
            {
                Alignment = Alignment == HorizontalAlignment.Center ? XStringAlignment.Center
                    : Alignment == HorizontalAlignment.Right ? XStringAlignment.Far : XStringAlignment.Near,
                LineAlignment = LineAlignment == VerticalAlignment.Center ? XLineAlignment.Center
                    : LineAlignment == VerticalAlignment.Bottom ? XLineAlignment.Far : XLineAlignment.Near
            };
        }
    }

    /// <summary>
    /// The pages of a <see cref="C1PdfDocument"/>.
    /// </summary>
    public class PdfPageCollection
    {
        private readonly C1PdfDocument _owner;

        internal PdfPageCollection(C1PdfDocument owner)
        {
            _owner = owner;
        }

        public int Count => _owner.Document.Pages.Count;

        public void Clear()
        {
            while (_owner.Document.Pages.Count > 0)
            {
                _owner.Document.Pages.RemoveAt(_owner.Document.Pages.Count - 1);
            }
        }
    }

    /// <summary>
    /// A PDF document drawn page by page and saved to a file.
    /// </summary>
    public class C1PdfDocument
    {
        static C1PdfDocument()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new WpfFontResolver();
            }
        }

        public C1PdfDocument(PaperKind paperKind, bool landscape)
        {
            // Tabloid is the only paper kind: 11 x 17 inches.
            var size = new Size(11 * 72, 17 * 72);
            PageSize = landscape ? new Size(size.Height, size.Width) : size;
            Pages    = new PdfPageCollection(this);
            Clear();
        }

        public CompressionLevel Compression { get; set; }

        public ImageQuality ImageQuality { get; set; }

        /// <summary>
        /// Gets the size of the pages, in points.
        /// </summary>
        public Size PageSize { get; }

        public PdfPageCollection Pages { get; }

        /// <summary>
        /// Gets the index of the page being drawn.
        /// </summary>
        public int CurrentPage { get; private set; }

        internal PdfDocument Document { get; private set; }

        /// <summary>
        /// Starts an empty document.
        /// </summary>
        public void Clear()
        {
            Document    = new PdfDocument();
            CurrentPage = 0;
        }

        /// <summary>
        /// Adds a page and makes it the current page.
        /// </summary>
        public void NewPage()
        {
            PdfPage page = Document.AddPage();
            page.Width   = XUnit.FromPoint(PageSize.Width);
            page.Height  = XUnit.FromPoint(PageSize.Height);
            CurrentPage  = Document.Pages.Count - 1;
        }

        public Size MeasureString(string text, Font font)
        {
            using (XGraphics gfx = XGraphics.CreateMeasureContext(
                new XSize(PageSize.Width, PageSize.Height), XGraphicsUnit.Point, XPageDirection.Downwards))
            {
                XSize size = gfx.MeasureString(text, font.ToXFont());
                return new Size(size.Width, size.Height);
            }
        }

        public void DrawString(string text, Font font, Color color, Rect rect, StringFormat format)
        {
            using (XGraphics gfx = OpenCurrentPage())
            {
                gfx.DrawString(text, font.ToXFont(), new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B)),
                    new XRect(rect.X, rect.Y, rect.Width, rect.Height), format.ToXStringFormat());
            }
        }

        /// <summary>
        /// Draws a bitmap into a rectangle: at its own size (Stretch.None) or scaled, placed as aligned.
        /// </summary>
        public void DrawImage(BitmapSource image, Rect rect, ContentAlignment align, Stretch stretch)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;

            double width  = image.PixelWidth * 72.0 / image.DpiX;
            double height = image.PixelHeight * 72.0 / image.DpiY;
            double scaleX = rect.Width / width;
            double scaleY = rect.Height / height;
            switch (stretch)
            {
                case Stretch.None:
                    scaleX = scaleY = 1.0;
                    break;
                case Stretch.Uniform:
                    scaleX = scaleY = Math.Min(scaleX, scaleY);
                    break;
                case Stretch.UniformToFill:
                    scaleX = scaleY = Math.Max(scaleX, scaleY);
                    break;
            }
            width  *= scaleX;
            height *= scaleY;

            // ContentAlignment.TopCenter
            double left = rect.X + (rect.Width - width) / 2;
            double top  = rect.Y;
            using (XGraphics gfx = OpenCurrentPage())
            {
                gfx.DrawImage(XImage.FromStream(stream), left, top, width, height);
            }
        }

        public void Save(string fileName)
        {
            Document.Options.NoCompression          = Compression == CompressionLevel.NoCompression;
            Document.Options.CompressContentStreams = Compression != CompressionLevel.NoCompression;
            Document.Save(fileName);
        }

        private XGraphics OpenCurrentPage()
        {
            return XGraphics.FromPdfPage(Document.Pages[CurrentPage], XGraphicsPdfPageOptions.Append);
        }

        /// <summary>
        /// Gives PDFsharp the installed font file WPF uses for a family; the system font's when the family is missing
        /// or its file is a font collection (which PDFsharp does not read).
        /// </summary>
        private class WpfFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                FontStyle  style  = italic ? FontStyles.Italic : FontStyles.Normal;
                FontWeight weight = bold ? FontWeights.Bold : FontWeights.Normal;
                GlyphTypeface glyphTypeface;
                if (!TryGetFontFile(new FontFamily(familyName), style, weight, out glyphTypeface)
                    && !TryGetFontFile(SystemFonts.MessageFontFamily, style, weight, out glyphTypeface))
                {
                    return null;
                }
                return new FontResolverInfo(glyphTypeface.FontUri.LocalPath,
                    bold && glyphTypeface.Weight.ToOpenTypeWeight() < FontWeights.Bold.ToOpenTypeWeight(),
                    italic && glyphTypeface.Style == FontStyles.Normal);
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(faceName);
            }

            private static bool TryGetFontFile(FontFamily family, FontStyle style, FontWeight weight, out GlyphTypeface glyphTypeface)
            {
                if (!new Typeface(family, style, weight, FontStretches.Normal).TryGetGlyphTypeface(out glyphTypeface)
                    || !glyphTypeface.FontUri.IsFile)
                {
                    return false;
                }
                var tag = new byte[4];
                using (var file = File.OpenRead(glyphTypeface.FontUri.LocalPath))
                {
                    file.Read(tag, 0, tag.Length);
                }
                return System.Text.Encoding.ASCII.GetString(tag) != "ttcf";
            }
        }
    }
}
