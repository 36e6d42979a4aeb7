/*
 * Static helpers that draw onto an existing bitmap in place: another image with its white made
 * transparent, text, a filled rectangle, or a faint tinted rectangle. Each overlay first maps the
 * caller's rectangle onto the bitmap's pixel grid through GetScaledRectangle. Each overlay returns
 * the same bitmap instance it was given, so several overlays can be applied to one bitmap in a
 * row. GetNonIndexedBitmap instead returns a new bitmap and disposes its input, so callers must
 * switch to the returned object. CreateTransparentCopy rewrites an image file on disk with its
 * white pixels made transparent.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace ZallaLor.Client.UserControls.Helpers
{
    public static class BitmapToolboxHelper
    {
        /// <summary>
        /// The bitmap must always have 24bpp or 32bpp format.
        /// Any other format causes an error which is thrown when the bitmap is disposed.
        /// In ZallaLor this is mostly relevant for TIFF whicht have the following pixel formats:
        /// Format1bppIndexed
        /// Format4bppIndexed
        /// Format8bppIndexed
        /// Format16bppGrayScale
        /// </summary>
        public static Bitmap OverlayImage(Bitmap original, Bitmap overlaidImageSource, Rectangle rectangle, float imageResolutionH, float imageResolutionW)
        {
            // A null overlay is not an error; the original comes back untouched.
            if (overlaidImageSource == null)
                return original;

            // A copy is made so that MakeTransparent changes only the copy, not the caller's
            // source bitmap.
            Bitmap transparent = new(overlaidImageSource);

            transparent.SetResolution(original.HorizontalResolution, original.VerticalResolution);
            // White pixels in the overlay become fully transparent, so only its non-white content
            // covers the original.
            transparent.MakeTransparent(Color.White);

            Rectangle scaledRect = BitmapToolboxHelper.GetScaledRectangle(rectangle, original.Height, original.Width, imageResolutionH, imageResolutionW);

            using Graphics graphics = Graphics.FromImage(original);
            // The overlay is stretched to fill the scaled rectangle, whatever its own size.
            graphics.DrawImage(transparent, scaledRect);

            transparent.Dispose();
            return original;
        }
        public static Bitmap OverlayText(Bitmap original, string overlaidTextContent, bool isBold, bool isItalic, System.Windows.Media.Color color, Rectangle rectangle, float imageResolutionH, float imageResolutionW)
        {
            //The size may increase during overlay, use beforehand
            rectangle.X = rectangle.X + 29;
            // Rectangle is a struct passed by value, so the shift of 29 above stays local to this
            // call and is applied in the caller's units before scaling.
            Rectangle scaledRectangle = BitmapToolboxHelper.GetScaledRectangle(rectangle, original.Height, original.Width, imageResolutionH, imageResolutionW);
            // Converts the WPF color to a GDI+ color, keeping its alpha.
            SolidBrush solidBrush = new(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));

            using Graphics graphics = Graphics.FromImage(original);
            // These settings affect only this Graphics object, which is disposed when the method
            // returns.
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

            // Bold and italic together draw bold italic text.
            if (isBold == false && isItalic == false)
                graphics.DrawString(overlaidTextContent, new Font("Verdana", 7), solidBrush, scaledRectangle);

            //If bolded
            else if (isBold == true && isItalic == false)
                graphics.DrawString(overlaidTextContent, new Font("Verdana", 7, FontStyle.Bold), solidBrush, scaledRectangle);

            //if italic
            else if (isItalic == true && isBold == false)
                graphics.DrawString(overlaidTextContent, new Font("Verdana", 7, FontStyle.Italic), solidBrush, scaledRectangle);

            //if bold and italic
            else if (isBold == true && isItalic == true)
                graphics.DrawString(overlaidTextContent, new Font("Verdana", 7, FontStyle.Bold | FontStyle.Italic), solidBrush, scaledRectangle);

            //if Underlinded
            else
                graphics.DrawString(overlaidTextContent, new Font("Verdana", 7, FontStyle.Underline), solidBrush, scaledRectangle);

            // The text is wrapped and clipped inside the scaled rectangle; the same bitmap is
            // returned.
            return original;
        }


        /// <summary>
        /// The caller's brush is used as given and is not disposed here.
        /// </summary>
        public static Bitmap OverlaySolidColor(Bitmap original, System.Drawing.Brush brush, Rectangle rectangle, float imageResolutionH, float imageResolutionW)
        {
            Rectangle scaledRectangle = BitmapToolboxHelper.GetScaledRectangle(rectangle, original.Height, original.Width, imageResolutionH, imageResolutionW);

            using Graphics graphics = Graphics.FromImage(original);
            graphics.FillRectangle(brush, scaledRectangle);

            return original;
        }

        public static Bitmap OverlayTransparentColor(Bitmap original, System.Windows.Media.Color color, Rectangle rectangle, float imageResolutionH, float imageResolutionW)
        {
            // Alpha is fixed at 40 of 255, about 16% opacity, so the input color's own alpha is
            // ignored and the original stays visible under the mark.
            var transparentMarkingColor = System.Drawing.Color.FromArgb(40, color.R, color.G, color.B);
            Rectangle scaledRectangle = BitmapToolboxHelper.GetScaledRectangle(rectangle, original.Height, original.Width, imageResolutionH, imageResolutionW);

            using Graphics graphics = Graphics.FromImage(original);
            // Unlike OverlaySolidColor, this method creates its brush itself and disposes it right
            // after the fill.
            using (Brush tempMarkerBrush = new SolidBrush(transparentMarkingColor))
                graphics.FillRectangle(tempMarkerBrush, scaledRectangle);

            return original;
        }
        /// <summary>
        /// Styles require a 24bpp or 32bpp bitmap to work, this creates a new non indexed bitmap from an existing bitmap
        /// </summary>
        public static Bitmap GetNonIndexedBitmap(Bitmap original)
        {
            // The new bitmap is drawn from the original at the same pixel width and height.
            var result = new Bitmap(original, original.Width, original.Height);
            // Copies the DPI so the result keeps the original's resolution.
            result.SetResolution(original.HorizontalResolution, original.VerticalResolution);
            // The input is disposed here, so the caller must not use it after this call.
            original.Dispose();

            return result;
        }

        /// <summary>
        /// Maps rectangle from a reference size onto the bitmap: X and Width use
        /// originalResolutionW / imageWidth, Y and Height use originalResolutionH / imageHeight.
        /// The callers here pass the bitmap's pixel height and width as the first two sizes.
        /// Example: bitmap 2000 wide and 1500 high, reference 1000 by 500, rectangle (10, 20, 30,
        /// 40) gives X 20, Y 60, Width 60, Height 120. Casts to int drop any fraction.
        /// </summary>
        public static Rectangle GetScaledRectangle(Rectangle rectangle, float originalResolutionH, float originalResolutionW, float imageHeight, float imageWidth)
        {
            var scaleHeight = originalResolutionW / imageWidth;
            var scaleWidth = originalResolutionH / imageHeight;

            return new Rectangle()
            {
                X = (int)(rectangle.X * scaleHeight),
                Y = (int)(rectangle.Y * scaleWidth),
                Height = (int)(rectangle.Height * scaleWidth),
                Width = (int)(rectangle.Width * scaleHeight)
            };
        }

        public static void CreateTransparentCopy(string fileName)
        {
            // The file is read fully into memory before the Bitmap is built, so the Bitmap does
            // not hold the file open and Save can overwrite the same path.
            Bitmap image = new(new MemoryStream(File.ReadAllBytes(fileName)));
            image.MakeTransparent(Color.White);
            // Overwrites the source file in place.
            image.Save(fileName);
            image.Dispose();
        }
    }
}
