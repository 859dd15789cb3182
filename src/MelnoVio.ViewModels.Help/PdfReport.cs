/*
 * Turns a laid-out WPF visual tree into a PDF and saves it where the user chooses. GenerateReport
 * resets the page state and calls Draw. Draw walks the tree until it reaches elements that fit
 * within one page's content height or have no children, renders each one to a bitmap and places it
 * below what is already on the current page. _pageContentHeight holds the used height in points
 * for each page, and GetAvailableRect turns that into the free area for the next image. Each new
 * page first gets the non-blank title, model and tag lines. SaveDocument asks for a file name,
 * writes the document and opens it.
 */
using C1.WPF.Pdf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelnoVio.ViewModels.Help
{
    public class PdfReport
    {
        private const double PageHeight = 11.69;

        private const double PageWidth = 8.27;

        private const byte MarginTop = 10;

        private const byte MarginLeft = 10;

        /// <summary>
        /// PPI and DPI convert between WPF device-independent pixels (96 per inch) and PDF points
        /// (72 per inch); see ToPoints.
        /// </summary>
        private const int PPI = 72;

        private const int DPI = 96;

        public C1PdfDocument Document { get; private set; }

        /// <summary>
        /// Printable area in points: the page size minus a 10-pixel margin (7.5 points) on every
        /// side.
        /// </summary>
        private readonly Rect _pageContentRect;

        /// <summary>
        /// Used height in points for each page, indexed like the document's pages; Draw adds an
        /// entry each time it starts a page.
        /// </summary>
        private readonly List<double> _pageContentHeight;

        private int _pagesElementsCount = 0;

        private string _title;
        private string _model;
        private string _tag;

        public PdfReport(bool isLandscape, string title = "", string model = "", string tag = "")
        {
            _title = title;
            _model = model;
            _tag = tag;

            Document = new C1PdfDocument(PaperKind.Tabloid, isLandscape)
            {
                Compression = CompressionLevel.NoCompression,
                ImageQuality = ImageQuality.High
            };

            // The document starts with no pages, so Draw's Pages.Count == 0 check creates the
            // first page and keeps _pageContentHeight in step with the page list.
            Document.Clear();
            Document.Pages.Clear();

            // Example: the margins of 10 pixels become 7.5 points, so the content width is the
            // page width minus 15 points and its left edge sits at 7.5.
            _pageContentRect = new Rect(ToPoints(MarginLeft), ToPoints(MarginTop), Document.PageSize.Width - ToPoints(MarginLeft * 2), Document.PageSize.Height - ToPoints(MarginTop * 2));
            _pageContentHeight = new List<double>();
        }

        #region save
        /// <summary>
        /// Returns the saved path, or null when there are no pages or the user cancels the dialog;
        /// filePath only supplies the starting folder and the base name.
        /// </summary>
        public virtual string SaveDocument(string filePath = null)
        {
            if (Document.Pages.Count == 0)
            {
                return null;
            }

            var folderName = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileName(filePath);
            // Example: a filePath of "out\Summary.PDF" gives the folder "out" and the base
            // "Summary". A null or folder-only path falls back to "Report".
            fileName = !string.IsNullOrWhiteSpace(fileName) ? fileName : "Report";
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.InvariantCultureIgnoreCase))
            {
                fileName = Path.GetFileNameWithoutExtension(fileName);
            }

            // The file-time suffix means repeated saves propose different names.
            fileName = $"{fileName}_{DateTime.Now.ToFileTime()}.pdf";
            var saveDialog = new SaveFileDialog()
            {
                InitialDirectory = folderName,
                FileName = fileName,
                Filter = "PDF files|*.pdf"
            };
            var result = saveDialog.ShowDialog();
            if (result.Value)
            {
                Document.Save(saveDialog.FileName);

                // Opens the saved file with the shell's default handler for .pdf files.
                Process.Start(saveDialog.FileName);
                return saveDialog.FileName;
            }
            return null;
        }
        #endregion

        #region Generate
        /// <summary>
        /// Resets all page bookkeeping before drawing, so a second call rebuilds the report instead
        /// of appending to it.
        /// </summary>
        public virtual void GenerateReport(FrameworkElement elementsTree)
        {
            _pagesElementsCount = 0;
            _pageContentHeight.Clear();
            Document.Pages.Clear();

            Draw(elementsTree);
        }

        /// <summary>
        /// Draws an element as one image when its height fits a page's content area or when it is a
        /// leaf. Otherwise it recurses into the children that have a nonzero ActualHeight, so tall
        /// containers are split along child boundaries. Sizes come from ActualWidth and
        /// ActualHeight, so the tree must already be laid out.
        /// </summary>
        protected virtual void Draw(FrameworkElement element)
        {
            if (ToPoints(element.ActualHeight) <= _pageContentRect.Height || VisualTreeHelper.GetChildrenCount(element) == 0)
            {
                // A new page starts when there is none yet or when the current page's remaining
                // height is not greater than the element's height. Example: content height 500 pt,
                // 380 used, element 150 px = 112.5 pt; 120 > 112.5, so the element stays on this
                // page.
                if (Document.Pages.Count == 0 || _pageContentRect.Height - _pageContentHeight[Document.Pages.Count - 1] <= ToPoints(element.ActualHeight))
                {
                    Document.NewPage();
                    _pageContentHeight.Add(ToPoints(0));
                }

                var pageIndex = Document.CurrentPage;
                // A used height of 0 marks a page with nothing drawn on it yet, and only then are
                // the header lines written.
                var isNewPage = _pageContentHeight[pageIndex] == 0;
                _pagesElementsCount++;

                Size strSize = default(Size);
                var strFont = new Font("Microsoft JhengHei UI", 12);
                var strFormat = new StringFormat()
                {
                    Alignment = HorizontalAlignment.Center,
                    LineAlignment = VerticalAlignment.Top
                };
                // Header lines are centred, each drawn below the previous one, and each advances
                // the used height by its measured text height plus 10 pixels (7.5 points).
                Array.ForEach(new[] { _title, _model, _tag }, s =>
                {
                    if (isNewPage && !string.IsNullOrWhiteSpace(s))
                    {
                        strSize = Document.MeasureString(s, strFont);
                        Document.DrawString(s, strFont, Colors.Black, GetAvailableRect(pageIndex), strFormat);
                        _pageContentHeight[pageIndex] += strSize.Height + ToPoints(10);
                    }
                });

                var rect = GetAvailableRect(pageIndex);

                // Images are drawn at natural size unless they overflow the free rectangle in
                // either direction; then they are scaled uniformly to fit and aligned top-centre.
                var stretch = Stretch.None;
                if (ToPoints(element.ActualWidth) > rect.Width || ToPoints(element.ActualHeight) > rect.Height)
                {
                    stretch = Stretch.Uniform;
                }
                Document.DrawImage(GetBitmap(element), rect, ContentAlignment.TopCenter, stretch);
                
                // Advances the used height by the element's unscaled height in points.
                _pageContentHeight[pageIndex] += ToPoints(element.ActualHeight);
            }
            else
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(element);
                for (var i = 0; i < childrenCount; i++)
                {
                    if (VisualTreeHelper.GetChild(element, i) is FrameworkElement childElement && childElement.ActualHeight > 0)
                    {
                        Draw(childElement);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the text at size 20 in the same font family to a bitmap sized to the text's
        /// measured extent, and returns that pixel size through rect.
        /// </summary>
        protected virtual WriteableBitmap GetBitmap(string content, ref Rect rect)
        {
            var format = new System.Windows.Media.FormattedText(content, Thread.CurrentThread.CurrentUICulture, System.Windows.FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Microsoft JhengHei UI"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal),
                20, Brushes.Black, 1);

            // Only this bitmap's pixel size is used; the text is rendered into textBitmap.
            var bmp = new RenderTargetBitmap((int)format.Width, (int)format.Height, DPI, DPI, PixelFormats.Default);

            var drawVisual = new DrawingVisual();
            using (var drawingContext = drawVisual.RenderOpen())
            {
                drawingContext.DrawText(format, new Point(0, 0));
            }

            var textBitmap = new RenderTargetBitmap(bmp.PixelWidth, bmp.PixelHeight, DPI, DPI, PixelFormats.Default);
            textBitmap.Render(drawVisual);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(textBitmap));
            var image = new BitmapImage();
            WriteableBitmap bitmap;
            // Encoding to PNG and reloading with OnLoad caching decodes the whole image before the
            // stream is disposed, so the WriteableBitmap does not depend on the stream afterwards.
            using (var memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = memoryStream;
                image.EndInit();
                bitmap = new WriteableBitmap(image);
            }
            rect.Height = bitmap.Height;
            rect.Width = bitmap.Width;
            return bitmap;
        }

        /// <summary>
        /// Captures the element's current appearance through a VisualBrush painted over its
        /// ActualWidth x ActualHeight at 96 DPI; the int casts drop fractional sizes.
        /// </summary>
        protected virtual WriteableBitmap GetBitmap(FrameworkElement content)
        {
            var visualBrush = new VisualBrush(content);
            var visual = new DrawingVisual();
            using (var drawingContext = visual.RenderOpen())
            {
                drawingContext.DrawRectangle(visualBrush, null,
                  new Rect(new Point(0, 0), new Point(content.ActualWidth, content.ActualHeight)));
            }

            var bmp = new RenderTargetBitmap((int)content.ActualWidth, (int)content.ActualHeight, DPI, DPI, PixelFormats.Default);
            bmp.Render(visual);
            System.Windows.Media.Imaging.BitmapEncoder encoderpng = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoderpng.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));
            var image = new BitmapImage();
            WriteableBitmap bitmap;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                encoderpng.Save(memoryStream);
                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = memoryStream;
                image.EndInit();

                bitmap = new WriteableBitmap(image);
            }
            return bitmap;
        }
        #endregion

        /// <summary>
        /// Returns the free area below what is already drawn: the same left edge and width as the
        /// content rectangle, with the top moved down and the height reduced by the page's used
        /// height.
        /// </summary>
        private Rect GetAvailableRect(int pageIndex)
        {
            return new Rect(_pageContentRect.Left, _pageContentRect.Top + _pageContentHeight[pageIndex], _pageContentRect.Width, _pageContentRect.Height - _pageContentHeight[pageIndex]);
        }

        /// <summary>
        /// Example: 96 pixels -&gt; 96 / 96 * 72 = 72 points.
        /// </summary>
        private double ToPoints(double pixels)
        {
            return pixels / DPI * PPI;
        }

        /// <summary>
        /// Inverse of ToPoints: 72 points -&gt; 96 pixels.
        /// </summary>
        private double ToPixels(double points)
        {
            return points * DPI / PPI;
        }
    }
}
