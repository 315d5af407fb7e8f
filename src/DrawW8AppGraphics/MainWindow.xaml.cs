/*
 * Renders one line of text, centred on a solid background, into two preview images: a 1116x540
 * rectangle and a 270x270 square. From those it exports a set of PNG asset files at fixed pixel
 * sizes. Edits to the name, colour and font-size boxes redraw through DrawSquare and DrawRectangle
 * into DrawImage, while DrawImageMax instead searches for the largest whole font size that fits.
 * Each rendering is cached as a PNG in the startup directory, named from the text, colours, shape
 * and font size, and the last path for each shape is kept in cestaRectangle or cestaSquare. Export
 * reads those paths, so both previews must exist before it does anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace DrawW8AppGraphics
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Drawing code reads these properties, but cache file names read the backing fields
        /// directly; both hold the same value.
        /// </summary>
        System.Drawing.Color colorForeground
        {
            get { return _colorForeground; }
            set { _colorForeground = value; }
        }
        System.Drawing.Color colorBackground
        {
            get { return _colorBackground; }
            set { _colorBackground = value; }
        }

        /// <summary>
        /// Paths of the most recent PNG rendered for each shape; they stay null until the first
        /// draw, and export returns early while either is null.
        /// </summary>
        string cestaRectangle = null;
        string cestaSquare = null;

        /// <summary>
        /// Text drawn on every image; it is replaced by the name box's content on each edit.
        /// </summary>
        string text = "{AppName}";

        /// <summary>
        /// Parsed from HTML hex notation; the ARGB integer of each colour becomes part of the cache
        /// file names.
        /// </summary>
        System.Drawing.Color _colorForeground = System.Drawing.ColorTranslator.FromHtml("#FFD700");
        System.Drawing.Color _colorBackground = System.Drawing.ColorTranslator.FromHtml("#000000");

        /// <summary>
        /// Only DrawImage stores its bitmaps here, so that a name change can dispose them;
        /// DrawImageMax does not keep its bitmap.
        /// </summary>
        System.Drawing.Bitmap bmpRectangle = null;
        System.Drawing.Bitmap bmpSquare = null;

        /// <summary>
        /// Canvas sizes in pixels; the rectangle equals the largest SplashScreen export size and
        /// the square equals the largest Logo export size.
        /// </summary>
        System.Drawing.SizeF sizeRectangle = new System.Drawing.SizeF(1116, 540);
        System.Drawing.SizeF sizeSquare = new System.Drawing.SizeF(270, 270);

        /// <summary>
        /// Both the cached preview PNGs and the exported asset folder are placed under this
        /// directory.
        /// </summary>
        string applicationStartupPath = AppDomain.CurrentDomain.BaseDirectory;

        Dictionary<string, System.Windows.Media.Imaging.BitmapImage> atApp = new Dictionary<string, System.Windows.Media.Imaging.BitmapImage>();
        /// <summary>
        /// Fills the work area and maximises, then deletes cached PNGs from earlier runs so the
        /// cache starts empty.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.Width = SystemParameters.WorkArea.Width;
            this.Height = System.Windows.SystemParameters.WorkArea.Height;
            Application.Current.MainWindow.WindowState = WindowState.Maximized;
            Title = "DrawW8AppGraphics";
            DeleteAllTempImages();
        }

        private void DeleteAllTempImages()
        {
            // The pattern matches both the DrawW8AppGraphics_ and the DrawW8AppGraphicsMax_ file
            // prefixes, in the top directory only.
            var tempimages = System.IO.Directory.GetFiles(applicationStartupPath, "DrawW8AppGraphics*.png", System.IO.SearchOption.TopDirectoryOnly);
            foreach (var image in tempimages)
            {
                // Files that cannot be deleted are skipped silently, so the remaining files still
                // get removed.
                try
                {
                    System.IO.File.Delete(image);
                }
                catch (Exception)
                {

                }
            }
        }


        /// <summary>
        /// Splits on every invalid file-name character and rejoins with underscores, so "a:b"
        /// becomes "a_b" and "a::b" becomes "a__b".
        /// </summary>
        private static string ToFileName(string text)
        {
            return string.Join("_", text.Split(System.IO.Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Finds the largest whole font size whose text still fits the Image control's width,
        /// writes it into that shape's size box, and renders at it. The file name is completed
        /// while fontSize is still 1, so every max rendering for the same text, colours and shape
        /// maps to one name ending in 1.png, and an existing file is reused without searching.
        /// </summary>
        private void DrawImageMax(float width, float height, string text, System.Windows.Controls.Image pb, bool rect)
        {
            float fontSize = 1;

            var fileName = System.IO.Path.Combine(applicationStartupPath, "DrawW8AppGraphicsMax_" + ToFileName(text) + "_" + this._colorForeground.ToArgb() + "_" + this._colorBackground.ToArgb() + "_");
            if (rect)
                fileName += "R";
            else
                fileName += "S";

            fileName += fontSize + ".png";

            if (System.IO.File.Exists(fileName))
            {
                pb.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileName));
            }
            else
            {
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)width, (int)height);
                var graphics = System.Drawing.Graphics.FromImage(bmp);
                System.Drawing.Font font = null;
                System.Drawing.SizeF sizeText = System.Drawing.SizeF.Empty;

                while (true)
                {
                    // The size rises before the first measurement, so 2 is the first size tried;
                    // if size n is too wide, n-1 is used.
                    fontSize++;
                    font = new System.Drawing.Font("Calibri Light", fontSize, System.Drawing.FontStyle.Regular);
                    sizeText = graphics.MeasureString(text, font);
                    // Width is compared against pb.Width, the control's width, not the bitmap
                    // width. Empty text stops on the first pass, giving size 1.
                    if (sizeText.Width > pb.Width || text.Length == 0)
                    {
                        font = new System.Drawing.Font("Calibri Light", fontSize = fontSize - 1, System.Drawing.FontStyle.Regular);
                        if (rect)
                        {
                            // Setting the size box raises its TextChanged handler, which also
                            // renders through DrawImage; the path assignment at the end of this
                            // method then replaces that path with this method's file.
                            this.txtSizeRectangle.Text = fontSize.ToString();
                        }
                        else
                        {
                            this.txtSizeSquare.Text = fontSize.ToString();
                        }
                        break;
                    }
                }

                // sizeText still holds the measurement at the one-size-larger font, and that width
                // is used for centring. Example: canvas width 270 and text width 200 give x = 135
                // - 100 = 35; text wider than the canvas gives a negative x.
                System.Drawing.PointF point = new System.Drawing.PointF((width / 2) - (sizeText.Width / 2), (height / 2) - (sizeText.Height / 2));
                graphics.Clear(colorBackground);
                graphics.DrawString(text, font, new System.Drawing.SolidBrush(colorForeground), point);
                bmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                // The Image control is loaded from the saved file rather than from the bitmap, so
                // cached and fresh renderings display the same way.
                pb.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileName));
            }

            // Records the path that export will scale from.
            if (rect)
                cestaRectangle = fileName;
            else
                cestaSquare = fileName;
        }

        /// <summary>
        /// Renders at a fixed font size. Because the size is part of the file name, each
        /// combination of text, colours, shape and size is drawn once, until the cached images are
        /// deleted.
        /// </summary>
        private void DrawImage(float width, float height, float fontSize, string text, System.Windows.Controls.Image pb, bool rect)
        {
            var fileName = System.IO.Path.Combine(applicationStartupPath, "DrawW8AppGraphics_" + ToFileName(text) + "_" + this._colorForeground.ToArgb() +"_" + this._colorBackground.ToArgb() +"_");
            if (rect)
                fileName += "R";
            else
                fileName += "S";
            fileName += fontSize + ".png"; 
            if (System.IO.File.Exists(fileName))
            {
                pb.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileName));
            }
            else
            {
                System.Drawing.Bitmap bmp = null;
                if (rect)
                {
                    // Kept in a field so the name-change handler can dispose it; each new render
                    // replaces the previous reference.
                    bmpRectangle = new System.Drawing.Bitmap((int)width, (int)height);
                    bmp = bmpRectangle;
                }
                else
                {
                    bmpSquare = new System.Drawing.Bitmap((int)width, (int)height);
                    bmp = bmpSquare;
                }


                var graphics = System.Drawing.Graphics.FromImage(bmp);
                var font = new System.Drawing.Font("Calibri Light", fontSize, System.Drawing.FontStyle.Regular);
                var sizeText = graphics.MeasureString(text, font);

                // Centred like DrawImageMax; text wider than the canvas overhangs both edges and
                // is clipped.
                System.Drawing.PointF point = new System.Drawing.PointF((width / 2) - (sizeText.Width / 2), (height / 2) - (sizeText.Height / 2));
                graphics.Clear(colorBackground);
                graphics.DrawString(text, font, new System.Drawing.SolidBrush(colorForeground), point);
                bmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                pb.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileName));
            }
            if (rect)
            {
                cestaRectangle = fileName;
            }
            else
            {
                cestaSquare = fileName;
            }
        }

        /// <summary>
        /// Unparsable text leaves everything unchanged. Writing the new size raises TextChanged,
        /// which already redraws, so the explicit DrawSquare call that follows finds the cached
        /// file.
        /// </summary>
        private void btnIncSquare_Click_1(object sender, RoutedEventArgs e)
        {
            float currentSize;
            if (!float.TryParse(txtSizeSquare.Text, out currentSize))
                return;
            currentSize = currentSize + 1;

            txtSizeSquare.Text = currentSize.ToString();
            DrawSquare();             
        }


        /// <summary>
        /// Square first, then rectangle; neither call exports files.
        /// </summary>
        private void DrawImagesMax()
        {
            DrawImageMax(sizeSquare.Width, sizeSquare.Height, text, pbSquare, false);
            DrawImageMax(sizeRectangle.Width, sizeRectangle.Height, text, pbRectangle, true);
        }

        private void DrawSquare()
        {
            // Lets this run from a TextChanged handler that fires before both named controls
            // exist.
            if (this.txtSizeSquare == null || this.pbSquare == null)
                return;

            float currentSize;
            // Zero, negative or unparsable sizes skip drawing and leave the previous image
            // showing.
            if (!float.TryParse(txtSizeSquare.Text, out currentSize) || currentSize <= 0)
                return;
            DrawImage(sizeSquare.Width, sizeSquare.Height, currentSize, text, pbSquare, false);
        }

        private void btnDecSquare_Click_1(object sender, RoutedEventArgs e)
        {
            float currentSize;
            if (!float.TryParse(txtSizeSquare.Text, out currentSize))
                return;
            // The box can go to 0 or below; DrawSquare then skips drawing.
            currentSize = currentSize - 1;

            txtSizeSquare.Text = currentSize.ToString();
            DrawSquare();      
        }

        private void btnIncRectangle_Click_1(object sender, RoutedEventArgs e)
        {
            float currentSize;
            if (!float.TryParse(txtSizeRectangle.Text, out currentSize))
                return;
            currentSize = currentSize + 1;

            txtSizeRectangle.Text = currentSize.ToString();
            DrawRectangle(); 
        }

        private void DrawRectangle()
        {
            if (this.txtSizeRectangle == null || this.pbRectangle == null)
                return;

            float currentSize;
            if (!float.TryParse(txtSizeRectangle.Text, out currentSize) || currentSize <= 0)
                return;
            DrawImage(sizeRectangle.Width, sizeRectangle.Height, currentSize, text, pbRectangle, true);
        }

        private void btnDecRectangle_Click_1(object sender, RoutedEventArgs e)
        {
            float currentSize;
            if (!float.TryParse(txtSizeRectangle.Text, out currentSize))
                return;
            currentSize = currentSize - 1;

            txtSizeRectangle.Text = currentSize.ToString();
            DrawRectangle(); 
        }

        /// <summary>
        /// Writes every asset into a folder named after the text, under the startup path. Existing
        /// files with the same names are overwritten.
        /// </summary>
        private void miCreateAssetsGraphics_Click_1(object sender, RoutedEventArgs e)
        {
            if (this.cestaRectangle == null || this.cestaSquare == null)
                return;

            var assets = applicationStartupPath + ToFileName(text);
            if (!System.IO.Directory.Exists(assets))
            {
                System.IO.Directory.CreateDirectory(assets);
            }

            assets = assets + "\\";

            // Entries with Height 0 are rendered afresh as a Width x Width square by ResizeMin;
            // entries with a nonzero Height are scaled from a preview PNG. For example, BadgeLogo
            // 43,0 produces a newly drawn 43x43 image.
            List<W8Image> SplashScreenSizes = new List<W8Image>();
            SplashScreenSizes.Add(new W8Image(1116, 540, "scale-180"));
            SplashScreenSizes.Add(new W8Image(868, 420, "scale-140"));
            SplashScreenSizes.Add(new W8Image(620, 300, "scale-100"));

            List<W8Image> WideLogoSizes = new List<W8Image>();
            // The rectangle preview is 1116x540, so 558x270 is exactly half size and keeps its
            // aspect ratio.
            WideLogoSizes.Add(new W8Image(558, 270, "scale-180"));
            WideLogoSizes.Add(new W8Image(434, 210, "scale-140"));
            WideLogoSizes.Add(new W8Image(310, 150, "scale-100"));
            WideLogoSizes.Add(new W8Image(248, 120, "scale-80"));


            List<W8Image> BadgeLogoSizes = new List<W8Image>();
            BadgeLogoSizes.Add(new W8Image(43, 0, "scale-180"));
            BadgeLogoSizes.Add(new W8Image(34, 0, "scale-140"));
            BadgeLogoSizes.Add(new W8Image(24, 0, "scale-100"));

            List<W8Image> LogoSizes = new List<W8Image>();
            LogoSizes.Add(new W8Image(270, 270, "scale-180"));
            LogoSizes.Add(new W8Image(210, 210, "scale-140"));
            LogoSizes.Add(new W8Image(150, 150, "scale-100"));
            LogoSizes.Add(new W8Image(120, 120, "scale-80"));

            List<W8Image> StoreLogoSizes = new List<W8Image>();
            StoreLogoSizes.Add(new W8Image(90, 90, "scale-180"));
            StoreLogoSizes.Add(new W8Image(70, 0, "scale-140"));
            StoreLogoSizes.Add(new W8Image(50, 0, "scale-100"));

            List<W8Image> SmallLogoSizes = new List<W8Image>();
            SmallLogoSizes.Add(new W8Image(54, 0, "scale-180"));
            SmallLogoSizes.Add(new W8Image(42, 0, "scale-140"));
            SmallLogoSizes.Add(new W8Image(30, 0, "scale-100"));
            // target-256 has a nonzero height, so it is scaled from the square preview, unlike the
            // other target entries.
            SmallLogoSizes.Add(new W8Image(256, 256, "target-256"));
            SmallLogoSizes.Add(new W8Image(48, 0, "target-48"));
            SmallLogoSizes.Add(new W8Image(32, 0, "target-32"));
            SmallLogoSizes.Add(new W8Image(24, 0, "scale-80"));
            SmallLogoSizes.Add(new W8Image(16, 0, "target-16"));

            // The rectangle preview feeds SplashScreen and WideLogo; the square preview feeds the
            // other four groups.
            SaveAssetImages(assets, text, this.cestaRectangle, "SplashScreen", SplashScreenSizes);
            SaveAssetImages(assets, text, this.cestaRectangle, "WideLogo", WideLogoSizes);
            SaveAssetImages(assets, text, this.cestaSquare, "BadgeLogo", BadgeLogoSizes);
            SaveAssetImages(assets, text, this.cestaSquare, "Logo", LogoSizes);
            SaveAssetImages(assets, text, this.cestaSquare, "StoreLogo", StoreLogoSizes);
            SaveAssetImages(assets, text, this.cestaSquare, "SmallLogo", SmallLogoSizes);
        }

        /// <summary>
        /// Writes one file per entry, named assetName.Type.png, for example Logo.scale-100.png.
        /// </summary>
        private void SaveAssetImages(string assets, string text, string cesta, string assetName, List<W8Image> sizes)
        {
            foreach (var item in sizes)
            {
                if (item.Height == 0)
                {
                    string pathActual = assets + assetName + "." + item.Type + ".png";
                    var image = ResizeMin(text, item.Width);
                    image.Save(pathActual, System.Drawing.Imaging.ImageFormat.Png);
                }
                else
                {
                    string pathActual = assets + assetName + "." + item.Type + ".png";
                    // The preview is reloaded for each entry. GetThumbnailImage scales to the
                    // exact requested size, so the aspect ratio follows the entry, not the source.
                    var myImage = System.Drawing.Image.FromFile(cesta);
                    var thumbnail = myImage.GetThumbnailImage(item.Width, item.Height, null, IntPtr.Zero);
                    thumbnail.Save(pathActual, System.Drawing.Imaging.ImageFormat.Png);

                }

            }
        }


        /// <summary>
        /// Raises the font size in 0.01-point steps from 0.02 until the measured width exceeds
        /// size, then steps back one increment. The canvas is size x size. As in DrawImageMax,
        /// centring uses the last, too-wide measurement; empty text stops at the first step.
        /// </summary>
        private System.Drawing.Bitmap ResizeMin(string text, float size)
        {
            float incrementar = 0.01F;
            float fontSize = 0.01F;
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)size, (int)size);
            var graphics = System.Drawing.Graphics.FromImage(bmp);
            System.Drawing.Font font = null;
            System.Drawing.SizeF sizeText = System.Drawing.SizeF.Empty;

            while (true)
            {
                fontSize = fontSize + incrementar;
                font = new System.Drawing.Font("Calibri Light", fontSize, System.Drawing.FontStyle.Regular);
                sizeText = graphics.MeasureString(text, font);
                if (sizeText.Width > size || text.Length == 0)
                {
                    fontSize = fontSize - incrementar;
                    font = new System.Drawing.Font("Calibri Light", fontSize, System.Drawing.FontStyle.Regular);
                    break;
                }
            }
            System.Drawing.PointF point = new System.Drawing.PointF((size / 2) - (sizeText.Width / 2), (size / 2) - (sizeText.Height / 2));
            // Quality settings are applied after measuring, so they affect only the final draw.
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.Clear(colorBackground);
            graphics.DrawString(text, font, new System.Drawing.SolidBrush(colorForeground), point);
            return bmp;
        }


        /// <summary>
        /// Disposes the stored bitmaps and clears both previews before deleting the cached files,
        /// so the Image controls no longer point at files being removed. It then redraws at the
        /// sizes in the boxes.
        /// </summary>
        private void txtAppName_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            this.text = this.txtAppName.Text;

            if (this.bmpRectangle != null)
                this.bmpRectangle.Dispose();
            if (this.bmpSquare != null)
                this.bmpSquare.Dispose();


            this.pbRectangle.Source = null;
            this.pbSquare.Source = null;

            // Removes cached files for every text, not only the old one, so the cache holds
            // renderings of the current text only.
            DeleteAllTempImages();
            DrawAll();
        }

        /// <summary>
        /// Each shape uses its own size box; invalid sizes skip only that shape.
        /// </summary>
        private void DrawAll()
        {
            this.DrawSquare();
            this.DrawRectangle();
        }

        /// <summary>
        /// Draws src into a width x height canvas, scaling it so the longer side fills the matching
        /// target side and centring along the other side. Example: a 200x100 source into 100x100
        /// takes the else branch, giving height 50 at Y 25.
        /// </summary>
        public static System.Drawing.Image ResizeTo(System.Drawing.Image src, int width, int height)
        {
            System.Drawing.Bitmap canvas = new System.Drawing.Bitmap(width, height);
            System.Drawing.Rectangle imgsize = new System.Drawing.Rectangle(0, 0, width, height);
            if (src.Height > src.Width)
            {
                imgsize.Width = (int)(imgsize.Width * (src.Width / (double)src.Height));
                // centrize the picture
                imgsize.X += (width - imgsize.Width) / 2;
            }
            else
            {
                imgsize.Height = (int)(imgsize.Height * (src.Height / (double)src.Width));
                // centrize the picture
                imgsize.Y += (height - imgsize.Height) / 2;
            }
            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(canvas))
            {
                gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                gfx.DrawImage(src, imgsize, 0, 0, src.Width, src.Height, System.Drawing.GraphicsUnit.Pixel);
            }
            return canvas;
        }



        /// <summary>
        /// Copies the ResizeTo result into a new Bitmap at the requested size.
        /// </summary>
        private static System.Drawing.Bitmap resizeImage(System.Drawing.Image imgToResize, System.Drawing.Size size)
        {
            return new System.Drawing.Bitmap(ResizeTo(imgToResize, size.Width, size.Height));
        }

        private void txtAppColorForeground_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            var colorText = this.txtAppColorForeground.Text;
            // Text starting with # is parsed as hex, and a parse failure keeps the previous
            // colour. Other text goes through Color.FromName. Either way, both previews redraw,
            // and new colours produce new cache file names.
            if (colorText.StartsWith("#"))
            {
                try
                {
                    colorForeground = System.Drawing.ColorTranslator.FromHtml(colorText);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                colorForeground = System.Drawing.Color.FromName(colorText);

            }
            DrawAll();
        }

        private void txtAppColorBackground_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            var colorText = this.txtAppColorBackground.Text;
            // Same parsing rules as the foreground box; the result replaces colorBackground before
            // both shapes redraw.
            if (colorText.StartsWith("#"))
            {
                try
                {
                    colorBackground = System.Drawing.ColorTranslator.FromHtml(colorText);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                colorBackground = System.Drawing.Color.FromName(colorText);

            }
            DrawAll();
        }

        /// <summary>
        /// Redraws only the square; invalid sizes are ignored by DrawSquare.
        /// </summary>
        private void txtSizeSquare_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            DrawSquare(); 
        }

        /// <summary>
        /// Redraws only the rectangle; invalid sizes are ignored by DrawRectangle.
        /// </summary>
        private void txtSizeRectangle_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            DrawRectangle(); 
        }

        /// <summary>
        /// Only fits and renders the previews; writing the asset files still requires the other
        /// menu item.
        /// </summary>
        private void miCreateAssetsGraphicsAutomatically_Click_1(object sender, RoutedEventArgs e)
        {
            this.DrawImagesMax();
        }          
    }
}
