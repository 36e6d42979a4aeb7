/*
 * Converts page images between raw pixel buffers and System.Drawing bitmaps, fits images to A4,
 * extracts PDF text into a line-based XML, regroups that XML, and paints masking boxes over regex
 * matches on page images. A BraravikImage carries an unmanaged pointer to bottom-up pixel rows
 * with padded row width: AddBitmapHeader puts a 54-byte BMP header in front of those rows so GDI+
 * can decode them, and GetBitmapByte strips the header again to build a new buffer.
 * ExtractingTextFromPdf writes dline elements holding words and per-word width, fsize and posx
 * plus a line posy. ReassambleXmlResult regroups those words into lines, and RedactingImage reads
 * the same five element kinds back by index to place its boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using Braravik.Engine.Excel;
using Braravik.Engine.Models;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Wrapper.Models;
using static System.Convert;
using Rectangle = System.Drawing.Rectangle;

namespace Braravik.Engine.Standard.Helpers
{
    public static class Helper
    {
        /// <summary>
        /// Sizes in bytes of the two BMP headers. Together they give 54, the offset of the pixel
        /// rows in a BMP with no palette; AddBitmapHeader writes that offset and GetBitmapByte
        /// skips that many bytes.
        /// </summary>
        const int BITMAPFILEHEADER = 14;
        const int BITMAPINFOHEADER = 40;
        /// <summary>
        /// Returns the system temp path, creating it first if it is absent.
        /// GenerateHighlighterImage appends the file name to it.
        /// </summary>
        static string TempHighlightImage
        {
            get
            {
                string tempHighlightFolder = Path.GetTempPath();
                if (!Directory.Exists(tempHighlightFolder))
                {
                    Directory.CreateDirectory(tempHighlightFolder);
                }
                return tempHighlightFolder;
            }
        }

        /// <summary>
        /// The whole path is lower-cased before the extension is taken, so "Scan.PDF" is checked as
        /// ".pdf" against Constants.SupportedFormat.
        /// </summary>
        public static bool IsSupportedDocument(string documentPath)
        {
            var ext = Path.GetExtension(documentPath.ToLower());

            return Constants.SupportedFormat.Contains(ext);
        }
        /// <summary>
        /// Only the last extension counts: "a.pdf" is true, "a.pdf.bak" gives ".bak" and is false.
        /// </summary>
        public static bool IsPdf(string documentPath)
        {
            return Path.GetExtension(documentPath.ToLower()).Equals(".pdf");
        }

        public static bool IsOffice(string documentPath)
        {
            var ext = Path.GetExtension(documentPath.ToLower());

            return Constants.OfficeExtensions.Contains(ext);
        }

        public static bool IsImage(string documentPath)
        {
            var ext = Path.GetExtension(documentPath.ToLower());

            return Constants.ImageExtensions.Contains(ext);
        }

        /// <summary>
        /// Bytes per pixel row, rounded up to a multiple of 4 as BMP rows require. For 101 pixels
        /// at 24 bits: 101*24 = 2424, +31 = 2455, /32 = 76, *4 = 304 bytes (303 of data, 1 of
        /// padding). At 8 bits: 808+31 = 839, /32 = 26, *4 = 104.
        /// </summary>
        public static int GetLineWidth(int width, int bitDepth)
        {
            return (width * bitDepth + 31) / 32 * 4;
        }

        /// <summary>
        /// Builds a complete BMP file in memory: a 14-byte file header, a 40-byte info header, then
        /// the raw rows unchanged. With a positive height, BMP reads the first row in the buffer as
        /// the bottom row of the picture.
        /// </summary>
        public static byte[] AddBitmapHeader(byte[] rawBitmap, int width, int height, int bitDepth)
        {
            var anysize = rawBitmap.Length;
            // The output is exactly 54 bytes longer than the raw rows, so the pixel copy at the
            // end lands at offset 54.
            var anysizeAddHeader = new byte[anysize + 54];
            //BITMAPFILEHEADER 14
            var bfType = new byte[2] { 0x42, 0x4d };
            // bfSize is the total file length, header included.
            var bfSize = BitConverter.GetBytes(anysize + 54);
            var bfReserved1 = BitConverter.GetBytes(0);
            var bfReserved2 = BitConverter.GetBytes(0);
            // bfOffBits tells a decoder where the rows start, 14 + 40 = 54.
            var bfOffBits = BitConverter.GetBytes(BITMAPFILEHEADER + BITMAPINFOHEADER);

            anysizeAddHeader[0] = bfType[0];
            anysizeAddHeader[1] = bfType[1];
            // BitConverter yields 4 bytes for an int; the two reserved fields take only the first
            // 2 bytes of each, matching their 2-byte slots at offsets 6 and 8.
            Array.Copy(bfSize, 0, anysizeAddHeader, 2, 4);
            Array.Copy(bfReserved1, 0, anysizeAddHeader, 6, 2);
            Array.Copy(bfReserved2, 0, anysizeAddHeader, 8, 2);
            Array.Copy(bfOffBits, 0, anysizeAddHeader, 10, 4);
            //BITMAPINFOHEADER 40
            var biSize = BitConverter.GetBytes(BITMAPINFOHEADER);
            var biWidth = BitConverter.GetBytes(width);
            var biHeight = BitConverter.GetBytes(height);
            var biPlanes = BitConverter.GetBytes(0);
            var biBitCount = BitConverter.GetBytes(24);
            var biCompression = BitConverter.GetBytes(0);
            // biSizeImage records the byte count of the rows, padding included.
            var biSizeImage = BitConverter.GetBytes(anysize);
            var biXPelsPerMeter = BitConverter.GetBytes(0);
            var biYPelsPerMeter = BitConverter.GetBytes(0);
            var biClrUsed = BitConverter.GetBytes(0);
            var biClrImportant = BitConverter.GetBytes(0);

            Array.Copy(biSize, 0, anysizeAddHeader, 14, 4);
            Array.Copy(biWidth, 0, anysizeAddHeader, 18, 4);
            Array.Copy(biHeight, 0, anysizeAddHeader, 22, 4);
            Array.Copy(biPlanes, 0, anysizeAddHeader, 26, 2);
            Array.Copy(biBitCount, 0, anysizeAddHeader, 28, 2);
            Array.Copy(biCompression, 0, anysizeAddHeader, 30, 4);
            Array.Copy(biSizeImage, 0, anysizeAddHeader, 34, 4);
            Array.Copy(biXPelsPerMeter, 0, anysizeAddHeader, 38, 4);
            Array.Copy(biYPelsPerMeter, 0, anysizeAddHeader, 42, 4);
            Array.Copy(biClrUsed, 0, anysizeAddHeader, 46, 4);
            Array.Copy(biClrImportant, 0, anysizeAddHeader, 50, 4);
            // The raw rows follow the headers unchanged, so each row must already be padded as
            // GetLineWidth computes.
            Array.Copy(rawBitmap, 0, anysizeAddHeader, 54, anysize);
            return anysizeAddHeader;
        }

        /// <summary>
        /// Two paths by bit depth. At 8 bits the bitmap wraps the unmanaged memory directly through
        /// the scan0 constructor, which GDI+ does not copy, so imageData must stay allocated while
        /// the returned bitmap lives. Any other depth copies the bytes, adds a BMP header and
        /// decodes a separate bitmap.
        /// </summary>
        public static Bitmap GetBitmapFromPtr(IntPtr imageData, int width, int height, int bitDepth)
        {
            // Despite its name this is the whole buffer size, padded row width times rows; 101×50
            // at 24 bits gives 304*50 = 15200 bytes.
            int stride = GetLineWidth(width, bitDepth) * height;
            if (bitDepth == 8)
            {
                var pi = new Bitmap(width, height, GetLineWidth(width, bitDepth), PixelFormat.Format8bppIndexed, imageData);
                var cp = pi.Palette;
                var colors = cp.Entries;
                // Fills the palette with a grey ramp from black upward. With 256 entries, j equals
                // i; with 16 entries, entry 1 gets 1*256/16 = 16.
                for (int i = 0; i < colors.Length; i++)
                {
                    int j = i * 256 / colors.Length;
                    colors[i] = Color.FromArgb(j, j, j);
                }
                pi.Palette = cp;
                // The scan0 constructor reads the first row as the top, while the buffer stores
                // the bottom row first, so the picture is flipped vertically to stand upright.
                pi.RotateFlip(RotateFlipType.RotateNoneFlipY);
                return pi;
            }
            else
            {
                // Copies the whole padded buffer out of unmanaged memory before the header is
                // attached.
                byte[] rowBytes = new byte[stride];
                Marshal.Copy(imageData, rowBytes, 0, stride);
                using (var istream = new MemoryStream(AddBitmapHeader(rowBytes, width, height, bitDepth)))
                {
                    // A bitmap decoded from a stream needs that stream for its lifetime, and this
                    // stream is disposed when the using block ends.
                    var image = new Bitmap(istream);
                    Graphics g = Graphics.FromImage(image);
                    // new Bitmap(image) makes a copy that no longer depends on the stream, so this
                    // copy is what the method can return.
                    var img = new Bitmap(image);
                    g.DrawImage(img, new Point(0, 0));
                    g.Dispose();
                    image.Dispose();
                    return img;
                }
            }
        }

        /// <summary>
        /// Writes a raw BraravikImage to a JPEG file, turning it back by the page rotation. It
        /// always returns true; failures surface as exceptions.
        /// </summary>
        public static bool SaveBitmapToJpg(BraravikImage image, string imageFilePath, bool reduceSize = false, int rotation = 0)
        {
            // The page rotation is turned back by rotating the other way: 90 maps to a 270 turn
            // and 270 to a 90 turn. Any value other than 90, 180 or 270, such as 45 or -90, leaves
            // the image as it is.
            RotateFlipType rotateFlip = RotateFlipType.RotateNoneFlipNone;
            switch (rotation)
            {
                case 90:
                    rotateFlip = RotateFlipType.Rotate270FlipNone;
                    break;
                case 180:
                    rotateFlip = RotateFlipType.Rotate180FlipNone;
                    break;
                case 270:
                    rotateFlip = RotateFlipType.Rotate90FlipNone;
                    break;
            }
            // ImageArray must hold at least padded row width times LHeight bytes, since exactly
            // that many are copied from it.
            byte[] data = new Byte[GetLineWidth(image.LWidth, image.LBitCount) * image.LHeight];
            Marshal.Copy(image.ImageArray, data, 0, GetLineWidth(image.LWidth, image.LBitCount) * image.LHeight);
            using (var io = new MemoryStream(Helper.AddBitmapHeader(data, image.LWidth, image.LHeight, image.LBitCount)))
            {
                using (Bitmap saveImage = new Bitmap(io))
                {
                    saveImage.RotateFlip(rotateFlip);
                    if (reduceSize)
                    {
                        // Both sides are divided by Constants.ImageDivisor with integer division;
                        // with a divisor of 2, 2481×3508 becomes 1240×1754.
                        var newBitmap = new Bitmap(saveImage, new Size(saveImage.Width / Constants.ImageDivisor, saveImage.Height / Constants.ImageDivisor));
                        newBitmap.Save(imageFilePath, ImageFormat.Jpeg);
                        newBitmap.Dispose();
                    }
                    else
                    {
                        saveImage.Save(imageFilePath, ImageFormat.Jpeg);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Encodes the bitmap as BMP in memory and copies everything after the 54-byte header into
        /// memory from AllocHGlobal. The caller owns the returned pointer and frees it with
        /// Marshal.FreeHGlobal. The rows start at offset 54 only for a BMP without a palette, as
        /// with 24-bit images.
        /// </summary>
        public static IntPtr GetBitmapByte(Bitmap image, out int length)
        {
            using (var mstream = new MemoryStream())
            {
                // GDI+ writes BMP rows bottom row first, which is the order the rest of this class
                // expects inside a BraravikImage.
                image.Save(mstream, ImageFormat.Bmp);
                var imageBuffer = mstream.GetBuffer();
                // length counts the bytes after the two headers, the part copied into unmanaged
                // memory.
                length = imageBuffer.Length - BITMAPFILEHEADER - BITMAPINFOHEADER;
                var ptr = Marshal.AllocHGlobal(imageBuffer.Length + 1);
                Marshal.Copy(imageBuffer, BITMAPFILEHEADER + BITMAPINFOHEADER, ptr, length);
                return ptr;
            }
        }

        /// <summary>
        /// Splits a multi-page image such as a TIFF into one bitmap per page. Each page is encoded
        /// as BMP and decoded again, then copied so it no longer depends on the stream. The passed
        /// image is left with its last page as the active frame.
        /// </summary>
        public static Bitmap[] ConvertImageToBitmaps(Image image)
        {
            // A single-page image reports one page and yields an array of length 1.
            int pages = image.GetFrameCount(FrameDimension.Page);
            Bitmap[] result = new Bitmap[pages];
            for (int i = 0; i < pages; i++)
            {
                // Selecting the frame changes which page the following Save writes.
                image.SelectActiveFrame(FrameDimension.Page, i);
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Bmp);
                    using (var decoded = Image.FromStream(stream))
                    {
                        result[i] = new Bitmap(decoded);
                        // The frame's DPI is kept on the copy because ToA4 and IsA4 compute page
                        // size in pixels from it.
                        result[i].SetResolution(decoded.HorizontalResolution, decoded.VerticalResolution);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renders one TIFF page through ToBitmap at 300 and converts the result to a 24-bit
        /// BraravikImage. The BraravikImage holds its own unmanaged copy of the pixels, so the TIFF
        /// handle and the intermediate bitmap can both be released here.
        /// </summary>
        public static BraravikImage ConvertTiffToBraravikImage(string imagePath, int pageNumber)
        {
            using (var inputTif = Tiff.Open(imagePath, "r"))
            {
                using (Bitmap bitmap = inputTif.ToBitmap(pageNumber, 300))
                {
                    return ConvertBitmapToBraravikImage(bitmap, ImageDepth.Bits24);
                }
            }
        }
        /// <summary>
        /// The TIFF is closed before the method returns, so the caller owns the returned bitmap and
        /// disposes it.
        /// </summary>
        public static System.Drawing.Bitmap RasterizeTiff(string imagePath, int pageNumber, int resolution = 300)
        {
            using (var inputTif = Tiff.Open(imagePath, "r"))
            {
                return inputTif.ToBitmap(pageNumber, resolution);
            }
        }

        /// <summary>
        /// Redraws the image at the same size into a new bitmap with the requested pixel format.
        /// The caller owns the new bitmap.
        /// </summary>
        static Bitmap ConvertBits(Bitmap img, ImageDepth bitCount)
        {
            var pixelFormat = bitCount == ImageDepth.Bits24 ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed;

            var InputImage = new Bitmap(img.Width, img.Height, pixelFormat);

            using (var newGraphics = Graphics.FromImage(InputImage))
            {
                newGraphics.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
            }

            return InputImage;
        }

        /// <summary>
        /// Builds a BraravikImage whose ImageArray comes from GetBitmapByte, so the BraravikImage
        /// owns that unmanaged block. The bitmap is redrawn first only when its format differs from
        /// the requested depth, for example a 32-bit ARGB bitmap with Bits24 requested.
        /// </summary>
        public static BraravikImage ConvertBitmapToBraravikImage(this Bitmap bitmap, ImageDepth bitCount = ImageDepth.Bits24)
        {
            Bitmap tmpBitmap;
            if ((bitmap.PixelFormat != PixelFormat.Format24bppRgb && bitCount == ImageDepth.Bits24) ||
                (bitmap.PixelFormat != PixelFormat.Format8bppIndexed && bitCount == ImageDepth.Bits8))
            {
                tmpBitmap = ConvertBits(bitmap, bitCount);
            }
            else
            {
                // When no conversion is needed, tmpBitmap is the argument itself, so the disposal
                // below also disposes the caller's bitmap; it must not be used after this call.
                tmpBitmap = bitmap;
            }

            // The bit count is taken from the actual format, so anything that is not 24-bit RGB is
            // recorded as 8.
            var bits = tmpBitmap.PixelFormat == PixelFormat.Format24bppRgb ? 24 : 8;

            var image = new BraravikImage
            {
                ImageArray = GetBitmapByte(tmpBitmap, out int length),
                LBitCount = bits,
                LHeight = tmpBitmap.Height,
                LWidth = tmpBitmap.Width,
                LWidthLine = GetLineWidth(tmpBitmap.Width, bits)
            };
            // Pixels already live in ImageArray, which the BraravikImage now owns, so the bitmap
            // can go.
            tmpBitmap.Dispose();
            return image;
        }

        /// <summary>
        /// Writing the image as BMP and decoding it again turns any Image, such as a multi-frame
        /// image's active frame, into a Bitmap that ConvertBitmapToBraravikImage accepts.
        /// </summary>
        public static BraravikImage ConvertToBraravikImage(System.Drawing.Image image)
        {
            using (var stream = new MemoryStream())
            {
                // For a multi-frame image, only the frame currently selected is saved.
                image.Save(stream, ImageFormat.Bmp);
                using (Bitmap bitmap = (Bitmap)Image.FromStream(stream))
                {
                    return ConvertBitmapToBraravikImage(bitmap, ImageDepth.Bits24);
                }
            }
        }
        /// <summary>
        /// Opens the TIFF only to count its pages and closes it again before returning.
        /// </summary>
        public static int GetTifPageCount(string imagePath)
        {
            using (var inputTif = Tiff.Open(imagePath, "r"))
            {
                return inputTif.GetPageCount();
            }
        }

        /// <summary>
        /// GDI+ opens and decodes the file at imagePath; the bitmap is released once its pixels
        /// have been copied into the BraravikImage.
        /// </summary>
        public static BraravikImage ConvertToBraravikImage(string imagePath)
        {
            using (Bitmap bitmap = new Bitmap(imagePath))
            {
                return ConvertBitmapToBraravikImage(bitmap, ImageDepth.Bits24);
            }
        }

        /// <summary>
        /// Creates a 560×97 PNG filled with the configured highlight colour at alpha 50 out of 255
        /// and stores its path in the configuration. Both hatch colours are the same, so the fill
        /// is an even tint with no visible hatch pattern.
        /// </summary>
        internal static void GenerateHighlighterImage(Configure config)
        {
            // Only the red, green and blue of the configured value are used below; its alpha is
            // replaced by 50.
            var clr = System.Drawing.Color.FromArgb(config.GetHighlightColor());
            var img = new Bitmap(560, 97);
            var red = clr.R;
            var green = clr.G;
            var blue = clr.B;
            // The brush is translucent, which is why the file is saved as PNG, a format that keeps
            // alpha, rather than JPEG.
            var brush = new HatchBrush(HatchStyle.Horizontal, Color.FromArgb(50, red, green, blue), Color.FromArgb(50, red, green, blue));

            using (var g = Graphics.FromImage(img))
            {
                g.FillRectangle(brush, 0, 0, img.Width, img.Height);
                g.DrawImage(img, 0, 0);
            }
            string filePath = TempHighlightImage + "\\highlighter.png";
            // Each call overwrites the same file name in the temp folder.
            img.Save(filePath, ImageFormat.Png);
            config.SetHighlightPath(filePath);
        }

        /// <summary>
        /// Places the image on a white A4 page in pixels at the image's own DPI, shrinking it first
        /// if it does not fit. The passed image is disposed, so the caller uses only the returned
        /// one.
        /// </summary>
        public static Image ToA4(Image image)
        {
            int height, width;
            // A square image counts as portrait; only an image wider than it is tall gets a
            // landscape page.
            if (image.Width <= image.Height)
            {
                // A4 is 210×297 mm and an inch is 25.4 mm. At 300 DPI portrait: 297*300/25.4 =
                // 3507.87, truncated to 3507 rows, and 210*300/25.4 = 2480.3, truncated to 2480
                // columns.
                height = (int)(297 * image.VerticalResolution / 25.4);
                width = (int)(210 * image.HorizontalResolution / 25.4);
            }
            else
            {
                // Landscape swaps the two sides, giving 3507 columns by 2480 rows at 300 DPI.
                height = (int)(210 * image.VerticalResolution / 25.4);
                width = (int)(297 * image.HorizontalResolution / 25.4);

            }

            // The result is either the input itself, when it already fits, or a new shrunk bitmap;
            // both are disposed below.
            Image scaledImage = ScaleImageToA4Size(image, width, height);
            // Centres horizontally. A 1402-pixel-wide image on a 2480-pixel page gets left =
            // (2480-1402)/2 = 539.
            int left = (width - scaledImage.Width) / 2;
            int top = 0;
            // A top margin of 75 pixels is used only when the image still fits below it; a
            // 3507-row image on a 3507-row page stays at top 0.
            if (height - 75 > scaledImage.Height)
            {
                top = 75;
            }
            // Fills with white first because the new bitmap starts fully transparent, which would
            // otherwise show as black.
            Bitmap imgA4 = new Bitmap(width, height);
            imgA4.SetResolution(scaledImage.HorizontalResolution, scaledImage.VerticalResolution);
            using (Graphics newGraphics = Graphics.FromImage(imgA4))
            {
                // Set a background color so that the image doesn't default to black
                newGraphics.FillRectangle(Brushes.White, 0, 0, imgA4.Width, imgA4.Height);
                newGraphics.DrawImage(scaledImage, left, top);
            }
            // When no scaling was needed, image and scaledImage are the same object, so that
            // object is disposed twice here.
            image.Dispose();
            scaledImage.Dispose();
            return imgA4;
        }
        /// <summary>
        /// Returns the same instance when the image already fits within width×height; otherwise it
        /// returns a new bitmap scaled with its aspect ratio kept and its DPI copied.
        /// </summary>
        public static Image ScaleImageToA4Size(Image image, int width, int height)
        {
            // An image that fits on both sides is never enlarged.
            if (image.Width <= width && image.Height <= height)
            {
                return image;
            }
            double proporsi;
            // The ratio is taken from the side that overflows the target most. For example, a
            // 2000×5000 image in 2480×3507 gives 5000/3507 ≈ 1.426, so the result is 1402×3507.
            if (image.Width >= image.Height)
            {
                proporsi = Math.Max((double)image.Width / (double)width, (double)image.Height / (double)height);
            }
            else
            {
                proporsi = Math.Max((double)image.Width / (double)width, (double)image.Height / (double)height);
            }
            // Truncation can leave a side a pixel short: 2000/1.426 = 1402.5 becomes 1402.
            int scaledWidth = (int)(image.Width / proporsi);
            int scaledHeight = (int)(image.Height / proporsi);
            Bitmap scaledImage = new Bitmap(image, new Size(scaledWidth, scaledHeight));
            scaledImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            return scaledImage;
        }
        /// <summary>
        /// Tests whether the image is at least A4 portrait size at its own DPI. A4 is 595×842
        /// points at 72 per inch, and 1 is subtracted as a margin. Any larger image also passes,
        /// while a landscape A4 scan fails because its height is below the portrait height.
        /// </summary>
        public static bool IsA4(Image image)
        {
            // At 300 DPI: 300/72*842 - 1 = 3507.33, compared as 3507 rows; 300/72*595 - 1 =
            // 2478.17, compared as 2478 columns.
            float height = image.VerticalResolution / 72 * 842 - 1;
            float width = image.HorizontalResolution / 72 * 595 - 1;
            return image.Height >= (int)height && image.Width >= (int)width;
        }
        /// <summary>
        /// Splits the list into consecutive chunks of ceil(count/divisor) items, so the last chunk
        /// can be shorter and there can be fewer chunks than divisor. Seven items in 3 give 3, 3,
        /// 1; four items in 3 give chunk size 2 and only 2 chunks.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> locations, int divisor = 2)
        {
            // An empty list gives a chunk size of 0, yet no element is ever divided by it, so the
            // result is an empty list.
            double nSize = (double)locations.Count / divisor;
            var halfSize = (int)Math.Ceiling(nSize);

            // Each item is tagged with its index and grouped by index/halfSize; with size 3,
            // indexes 0–2 form group 0 and 3–5 form group 1.
            var items = locations.Select((x, i) => new { rid = i, item = x })
                .GroupBy(x => x.rid / halfSize)
                .Select(g => g.Select(x => x.item).ToList())
                .ToList();
            return items;
        }
        /// <summary>
        /// Paints solid boxes over every word that the mask pattern changes, then saves the page as
        /// a JPEG and records its path under pageNum. The XML must list text, width, fsize, posx
        /// and posy elements in matching order and count, because they are paired by position.
        /// Within a line, word n uses width and posx entry n, but only the first fsize and posy
        /// entries. SortedDictionary.Add throws if pageNum is already present.
        /// </summary>
        public static void RedactingImage(string inputXml, string maskedFilter, int maskColor, BraravikImage image,
            int pageNum, string tempImageFolder, SortedDictionary<int, string> _imagePaths, int rotation = 0)
        {
            // Descendants does not include the root, so a root element named text is not counted
            // among the lines.
            var levels = XElement.Parse(inputXml).Descendants("text");
            var widths = XElement.Parse(inputXml).Descendants("width");
            var fsizes = XElement.Parse(inputXml).Descendants("fsize");
            var posxs = XElement.Parse(inputXml).Descendants("posx");
            var posys = XElement.Parse(inputXml).Descendants("posy");

            int lHeight = image.LHeight;
            var rotateFlip = RotateFlipType.RotateNoneFlipNone;

            // For 90 and 270, the y flip below uses LWidth as the height of the turned image.
            // Any other angle, including 180, keeps LHeight.
            switch (rotation)
            {
                case 90:
                    rotateFlip = RotateFlipType.Rotate270FlipNone;
                    lHeight = image.LWidth;
                    break;

                case 180:
                    rotateFlip = RotateFlipType.Rotate180FlipNone;
                    lHeight = image.LHeight;
                    break;

                case 270:
                    rotateFlip = RotateFlipType.Rotate90FlipNone;
                    lHeight = image.LWidth;
                    break;
            }

            // The buffer is decoded the same way as in SaveBitmapToJpg, so the boxes land on the
            // same upright picture that method would save.
            var data = new byte[Helper.GetLineWidth(image.LWidth, image.LBitCount) * image.LHeight];
            Marshal.Copy(image.ImageArray, data, 0,
                Helper.GetLineWidth(image.LWidth, image.LBitCount) * image.LHeight);
            using (var io = new MemoryStream(Helper.AddBitmapHeader(data, image.LWidth, image.LHeight, image.LBitCount)))
            {
                // The stream must stay open while saveImage is used, which the enclosing using
                // block provides.
                Image saveImage = Image.FromStream(io);

                // Turned with the same mapping as SaveBitmapToJpg before any drawing, so box
                // coordinates refer to the turned image.
                saveImage.RotateFlip(rotateFlip);

                using (Graphics graphics = Graphics.FromImage(saveImage))
                {
                    var maskingColor = System.Drawing.Color.FromArgb(maskColor);
                    var r = maskingColor.R;
                    var g = maskingColor.G;
                    var b = maskingColor.B;
                    SolidBrush drawBrush = new SolidBrush(System.Drawing.Color.FromArgb(r, g, b));
                    // levels is re-enumerated by Count and ElementAt on every pass, and each
                    // re-enumeration reads the parsed XML again.
                    for (int i = 0; i < levels.Count(); i++)
                    {
                        // Value has already decoded one level of entities; these replacements
                        // decode a second one, so text stored as "&amp;lt;" ends up as '<'. &amp;
                        // is replaced first, so "&amp;gt;" becomes "&gt;" and then '>'.
                        string valueText = levels.ElementAt(i).Value.Replace("&amp;", "&")
                            .Replace("&gt;", ">").Replace("&lt;", "<");
                        // The masked line is split below and compared with the original line word
                        // by word, by position.
                        string content = MaskingXmlContent(valueText, maskedFilter);

                        var valueWidth = widths.ElementAt(i).Value;
                        var valueFsize = fsizes.ElementAt(i).Value;
                        var valuePosx = posxs.ElementAt(i).Value;
                        var valuePosy = posys.ElementAt(i).Value;
                        // The original words and their coordinate lists are split on single
                        // spaces, so word n lines up with width and posx entry n.
                        var checkText = valueText.Split(' ');
                        var strings = content.Split(' ');
                        var widthString = valueWidth.Split(' ');
                        var fsizeString = valueFsize.Split(' ');
                        var posxString = valuePosx.Split(' ');
                        var posyString = valuePosy.Split(' ');

                        foreach (var visitor in checkText.Select((value, idx) => new { idx, value }))
                        {
                            var idx = visitor.idx;
                            var originalText = visitor.value;
                            var maskedText = strings.GetValue(idx).ToString();
                            // A word the pattern left unchanged gets no box.
                            if (originalText.Equals(maskedText))
                            {
                                continue;
                            }
                            // Numbers are parsed with the invariant culture because the extractor
                            // writes them without culture formatting; "12.5" stays 12.5 on a
                            // machine whose decimal separator is a comma.
                            var width = Convert.ToDouble(widthString.GetValue(idx), System.Globalization.CultureInfo.InvariantCulture);
                            // fsize and posy take entry 0, one value for the whole line.
                            var fsize = Convert.ToDouble(fsizeString.GetValue(0), System.Globalization.CultureInfo.InvariantCulture);
                            var posx = Convert.ToDouble(posxString.GetValue(idx), System.Globalization.CultureInfo.InvariantCulture);
                            var posy = Convert.ToDouble(posyString.GetValue(0), System.Globalization.CultureInfo.InvariantCulture);
                            // lHeight - posy turns a distance measured up from the bottom edge
                            // into a y measured down from the top, and subtracting fsize moves the
                            // top of the box up by one text height. With lHeight 3508, posy 1000
                            // and fsize 40 the box spans rows 2468 to 2508. Fractions are cut off
                            // by the int casts.
                            graphics.FillRectangle(drawBrush, new Rectangle((int)posx, (lHeight - (int)posy) - (int)fsize,
                                (int)width, (int)fsize));
                        }
                    }

                    drawBrush.Dispose();
                    graphics.Dispose();
                }

                // The output is named after the page number, for example folder\3.jpg; a file of
                // the same name is overwritten.
                string newImagePath = string.Format("{0}\\{1}{2}", tempImageFolder, pageNum, ".jpg");
                saveImage.Save(newImagePath, ImageFormat.Jpeg);
                saveImage.Dispose();

                // The path is recorded only after the save succeeded.
                _imagePaths.Add(pageNum, newImagePath);
            }
        }

        /// <summary>
        /// Masks every match of the pattern word by word; if the replacement exceeds its time
        /// limit, the text comes back unmasked.
        /// </summary>
        static string MaskingXmlContent(string xmlText, string pattern)
        {
            var evaluator = new MatchEvaluator(Xmasked);
            try
            {
                return RegexingReplace(xmlText, pattern, evaluator);
            }
            catch (RegexMatchTimeoutException)
            {
                // Only RegexMatchTimeoutException is caught here; an invalid pattern raises
                // ArgumentException, which goes to the caller.
                return xmlText;
            }
        }

        /// <summary>
        /// Turns every non-whitespace character of a match into 'x' and keeps whitespace, so the
        /// word count does not change: "Jo Smith" becomes "xx xxxxxx".
        /// </summary>
        private static string Xmasked(Match match)
        {
            var masked = new char[match.Value.Length];
            for (int i = 0; i < match.Value.Length; i++)
            {
                // Each character is tested on its own; a tab or newline inside a match stays as it
                // is.
                if (Char.IsWhiteSpace(char.Parse(match.Value.Substring(i, 1))))
                {
                    masked[i] = match.Value[i];
                }
                else
                {
                    masked[i] = 'x';
                }
            }

            return new string(masked);
        }

        /// <summary>
        /// Replaces matches case-insensitively, then keeps a masked word only when it is fully
        /// masked and restores the original word otherwise. With pattern \d+ on "ID 12345 A7", the
        /// masked text is "ID xxxxx Ax": "xxxxx" is kept, while "Ax" is not uniform and becomes
        /// "A7" again, so a match covering only part of a word is undone.
        /// </summary>
        static string RegexingReplace(string xmlText, string pattern, MatchEvaluator evaluator)
        {
            // Text without a match comes back unchanged, with its spacing as it was.
            if (System.Text.RegularExpressions.Regex.IsMatch(xmlText, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Only this Replace call carries the 0.25-second limit; when it runs out,
                // RegexMatchTimeoutException reaches MaskingXmlContent.
                var arrStr = System.Text.RegularExpressions.Regex.Replace(xmlText, pattern, evaluator,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase,
                        TimeSpan.FromSeconds(0.25))
                    .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                // Xmasked keeps spaces, so both splits give the same number of words and index i
                // refers to the same word in both.
                var origText = xmlText.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                string result = "";

                // Dropping empty entries and rejoining with single spaces turns runs of spaces
                // into one space.
                foreach (var visitor in arrStr.Select((value, i) => new { i, value }))
                {
                    // The word is taken as masked when all its characters are the same, as Xmasked
                    // produces.
                    if (IsAllCharsSame(visitor.value))
                    {
                        result = result + visitor.value + " ";
                    }
                    else
                    {
                        // Words that were partly masked or never matched are taken from the
                        // original text.
                        result = result + origText[visitor.i] + " ";
                    }
                }

                // Trim removes the trailing space added after the last word.
                return result.Trim();
            }

            return xmlText;
        }

        private static bool IsAllCharsSame(string testStr)
        {
            // An empty string counts as uniform. Any word made of a single repeated letter also
            // passes, even when it was never matched. Whitespace kept inside a match is skipped.
            var chars = testStr.Where(ch => !Char.IsWhiteSpace(ch)).ToArray();
            return chars.Length == 0 || chars.All(ch => ch == chars[0]);
        }

        /// <summary>
        /// Decodes the buffer the same way as SaveBitmapToJpg and returns the bitmap instead of
        /// writing a file. The caller owns the returned bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ConvertBraravikImageToBitmap(BraravikImage image, bool reduceSize = false, int rotation = 0)
        {
            RotateFlipType rotateFlip = RotateFlipType.RotateNoneFlipNone;
            switch (rotation)
            {
                case 90:
                    rotateFlip = RotateFlipType.Rotate270FlipNone;
                    break;
                case 180:
                    rotateFlip = RotateFlipType.Rotate180FlipNone;
                    break;
                case 270:
                    rotateFlip = RotateFlipType.Rotate90FlipNone;
                    break;
            }
            byte[] data = new Byte[GetLineWidth(image.LWidth, image.LBitCount) * image.LHeight];
            Marshal.Copy(image.ImageArray, data, 0, GetLineWidth(image.LWidth, image.LBitCount) * image.LHeight);
            // The memory stream is not disposed here; a bitmap decoded from a stream needs that
            // stream to stay open for as long as the bitmap is used.
            var result = new Bitmap(new MemoryStream(AddBitmapHeader(data, image.LWidth, image.LHeight, image.LBitCount)));
            result.RotateFlip(rotateFlip);
            // With reduceSize the caller gets a resized copy, with both sides divided by
            // Constants.ImageDivisor.
            if (reduceSize)
            {
                return new Bitmap(result, new Size(result.Width / Constants.ImageDivisor, result.Height / Constants.ImageDivisor));
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Reads the first pgNumber pages of a Docnet document. In XML mode each page adds dline
        /// elements: the line's words, and for each word its width, fsize and posx, plus one posy
        /// for the line. A line ends at '\r' and a word at ' '. Coordinates are read differently in
        /// four rotation bands: around 90, around 270, around 180, and every other angle. A page
        /// whose characters span more than 40 percent of the page area is written; any other page
        /// adds nothing. In plain-text mode the characters are simply joined.
        /// </summary>
        public static void ExtractingTextFromPdf(out string endres, bool isXml, int pgNumber, IDocReader pdfDoc, int rotation)
        {
            // Every page is appended under the same page1 wrapper. The closing tags are written
            // once, after the last page. With no characters on any page the result is empty.
            endres = "<text>\n\t" + "<page1>";
            var anyCharacters = false;
            // pgNumber is a page count; pages are read from index 0 to pgNumber-1.
            for (int i = 0; i < pgNumber; i++)
            {
                // Page height and width come from this reader and are used for the coverage test
                // and to mirror coordinates.
                IPageReader pageReader = pdfDoc.GetPageReader(i);
                int height = pageReader.GetPageHeight();
                int width = pageReader.GetPageWidth();
                IEnumerable<Character> characters = pageReader.GetCharacters();

                // A page with no characters adds nothing. In plain-text mode, a blank first page
                // still drops the opening tags.
                if (characters.Count() <= 0)
                {
                    endres = !isXml && i == 0 ? string.Empty : endres;
                }
                else
                {
                    anyCharacters = true;
                    if (isXml)
                    {
                        StringBuilder sb = new StringBuilder();
                        StringBuilder extractedWidth = new StringBuilder();
                        StringBuilder extractedPosx = new StringBuilder();
                        StringBuilder extractedFsize = new StringBuilder();
                        sb.Append("\n\t\t<dline1>\n\t\t\t<text>");
                        List<int> tops = new List<int>();
                        List<int> tops2 = new List<int>();
                        var fsizeList = new List<int>();
                        var dnlines = 1;

                        if (85 <= rotation && rotation <= 95)
                        {
                            var xTop = characters.ToList().OrderBy(o => o.Box.Top).ToList().Max(o => o.Box.Top);
                            var xRight = characters.ToList().OrderBy(o => o.Box.Right).ToList().Max(o => o.Box.Right);
                            var xBottom = characters.ToList().OrderBy(o => o.Box.Bottom).ToList().Min(o => o.Box.Bottom);
                            var xLeft = characters.ToList().OrderBy(o => o.Box.Left).ToList().Min(o => o.Box.Left);
                            var mrX = xTop - xBottom;
                            var mrY = xRight - xLeft;
                            var mrResult = mrX * mrY;
                            var mxResult = height * width;
                            // The box spanned by the extreme Top, Bottom, Right and Left values is
                            // compared with the page area. For a 612×792 page (484704): a 600×400
                            // span gives 240000/484704*100 ≈ 49.5 and the page is used; 300×400
                            // gives ≈ 24.8 and the page is dropped. A page of zero area makes
                            // Decimal.Divide throw DivideByZeroException. The other three bands
                            // repeat this test.
                            var percentResult = (Decimal.Divide(mrResult, mxResult)) * 100;
                            if (percentResult > 40)
                            {
                                foreach (var visitor in characters.Select((value, ix) => new { ix, value }))
                                {
                                    var nextChar = ' ';
                                    var backChar = ' ';
                                    double backcharFsize = 0.0;
                                    // The following character is looked at so that a space just
                                    // before a line break does not end a word on its own.
                                    if ((visitor.ix + 1) < characters.Count())
                                    {
                                        nextChar = characters.ElementAt(visitor.ix + 1).Char;
                                    }
                                    // The previous character is read only from index 2 on, so for
                                    // the first two characters backChar stays ' ' and
                                    // backcharFsize stays 0.
                                    if ((visitor.ix - 1) > 0)
                                    {
                                        backChar = characters.ElementAt(visitor.ix - 1).Char;
                                        // The size written for a word or line is the font size of
                                        // the character just before the one that ends it, scaled
                                        // by Constants.ScaleFactor.
                                        backcharFsize = characters.ElementAt(visitor.ix - 1).FontSize * Constants.ScaleFactor;
                                    }
                                    // tops and tops2 gather coordinates of the current word; the
                                    // first of tops marks where it starts and the last of tops2
                                    // where it ends along the line. In this band the line runs
                                    // vertically: a word whose tops are 100, 110, 120 and whose
                                    // bottoms are 110, 120, 130 gets width 130-100 = 30 and posx
                                    // 100.
                                    tops.Add(visitor.value.Box.Top);

                                    if (!visitor.value.Char.Equals('\r') || !visitor.value.Char.Equals(' '))
                                    {
                                        tops2.Add(visitor.value.Box.Bottom);
                                    }

                                    // A '\r' writes the last word of the line with no trailing
                                    // space, closes the open dline and opens the next one. dnlines
                                    // counts the dlines opened so far: after the first '\r' it is
                                    // 2, so dline1 is closed and dline2 opened.
                                    if (visitor.value.Char.Equals('\r'))
                                    {
                                        dnlines++;
                                        var minFirst = tops.First();
                                        var minLast = tops2.Last();
                                        var result = (minLast - minFirst);
                                        extractedWidth.Append(ToInt32(result));
                                        extractedPosx.Append(Convert.ToInt32(minFirst));
                                        // The line's posy is the Right edge of the '\r' character,
                                        // since in this band lines are stacked horizontally.
                                        var posy = System.Convert.ToInt32(visitor.value.Box.Right);
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        tops.Clear();
                                        tops2.Clear();
                                        fsizeList.Clear();
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines - 1) + ">\n\t\t<dline" + dnlines +
                                                  ">\n\t\t\t<text>");
                                        extractedWidth.Clear();
                                        extractedPosx.Clear();
                                        extractedFsize.Clear();
                                    }
                                    else if (visitor.value.Char.Equals(' '))
                                    {
                                        // A space ends a word unless a line break follows it or
                                        // '\n' comes before it. When it does not, the space is
                                        // left out of the text and its coordinates stay in tops
                                        // and tops2, so they count toward the next word's span.
                                        if (!nextChar.Equals('\r') && !backChar.Equals('\n'))
                                        {
                                            var minFirst = tops.First();
                                            var minLast = tops2.Last();
                                            var result = (minLast - minFirst);
                                            extractedWidth.Append(Convert.ToInt32(result) + " ");
                                            extractedPosx.Append(Convert.ToInt32(minFirst) + " ");
                                            tops.Clear();
                                            tops2.Clear();
                                            sb.Append(XmlText(visitor.value.Char));
                                            extractedFsize.Append(Convert.ToInt32(backcharFsize) + " ");
                                        }

                                        fsizeList.Clear();
                                    }
                                    else if (visitor.value.Char.Equals('\n'))
                                    {
                                        tops.Clear();
                                        tops2.Clear();
                                        fsizeList.Clear();
                                    }
                                    else if (visitor.ix == characters.Count() - 1)
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var minFirst = tops.First();
                                        var minLast = tops2.Last();
                                        var result = (minLast - minFirst);
                                        extractedWidth.Append(Convert.ToInt32(result));
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        extractedPosx.Append(Convert.ToInt32(minFirst));
                                        var posy = System.Convert.ToInt32(visitor.value.Box.Right);
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines) + ">");
                                    }
                                    else
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var fsize = System.Convert.ToInt32(visitor.value.FontSize);
                                        fsizeList.Add(fsize);
                                    }
                                }
                                // posy for a trailing line is taken in the same way as this band's
                                // other posy values.
                                CloseTrailingLine(sb, extractedWidth, extractedFsize, extractedPosx, characters.Last().Char,
                                    Convert.ToInt32(characters.Last().Box.Right), dnlines);
                            }
                            else
                            {
                                // Clearing also removes the dline1 opener, so a page below the
                                // coverage limit adds nothing to endres.
                                sb.Clear();
                            }
                        }
                        else if (265 <= rotation && rotation <= 275)
                        {
                            var xTop = characters.ToList().OrderBy(o => o.Box.Top).ToList().Max(o => o.Box.Top);
                            var xRight = characters.ToList().OrderBy(o => o.Box.Right).ToList().Max(o => o.Box.Right);
                            var xBottom = characters.ToList().OrderBy(o => o.Box.Bottom).ToList().Min(o => o.Box.Bottom);
                            var xLeft = characters.ToList().OrderBy(o => o.Box.Left).ToList().Min(o => o.Box.Left);
                            var mrX = xTop - xBottom;
                            var mrY = xRight - xLeft;
                            var mrResult = mrX * mrY;
                            var mxResult = height * width;
                            var percentResult = (Decimal.Divide(mrResult, mxResult)) * 100;
                            if (percentResult > 40)
                            {
                                foreach (var visitor in characters.Select((value, ix) => new { ix, value }))
                                {
                                    var nextChar = ' ';
                                    var backChar = ' ';
                                    double backcharFsize = 0.0;
                                    if ((visitor.ix + 1) < characters.Count())
                                    {
                                        nextChar = characters.ElementAt(visitor.ix + 1).Char;
                                    }
                                    if ((visitor.ix - 1) > 0)
                                    {
                                        backChar = characters.ElementAt(visitor.ix - 1).Char;
                                        backcharFsize = characters.ElementAt(visitor.ix - 1).FontSize * Constants.ScaleFactor;
                                    }
                                    tops.Add(height - visitor.value.Box.Top);

                                    if (!visitor.value.Char.Equals('\r') || !visitor.value.Char.Equals(' '))
                                    {
                                        tops2.Add(height - visitor.value.Box.Bottom);
                                    }

                                    if (visitor.value.Char.Equals('\r'))
                                    {
                                        dnlines++;
                                        var minFirst = tops.First();
                                        var minLast = tops2.Last();
                                        var result = (minLast - minFirst);
                                        extractedWidth.Append(Convert.ToInt32(result));
                                        extractedPosx.Append(Convert.ToInt32(minFirst));
                                        // The Right edge mirrored against the page width: on a
                                        // 612-wide page, 500 becomes 112.
                                        var posy = System.Convert.ToInt32(width - visitor.value.Box.Right);
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        tops.Clear();
                                        tops2.Clear();
                                        fsizeList.Clear();
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines - 1) + ">\n\t\t<dline" + dnlines +
                                                  ">\n\t\t\t<text>");
                                        extractedWidth.Clear();
                                        extractedPosx.Clear();
                                        extractedFsize.Clear();
                                    }
                                    else if (visitor.value.Char.Equals(' '))
                                    {
                                        if (!nextChar.Equals('\r') && !backChar.Equals('\n'))
                                        {
                                            var minFirst = tops.First();
                                            var minLast = tops2.Last();
                                            var result = (minLast - minFirst);
                                            extractedWidth.Append(Convert.ToInt32(result) + " ");
                                            extractedPosx.Append(Convert.ToInt32(minFirst) + " ");
                                            tops.Clear();
                                            tops2.Clear();
                                            sb.Append(XmlText(visitor.value.Char));
                                            extractedFsize.Append(Convert.ToInt32(backcharFsize) + " ");
                                        }

                                        fsizeList.Clear();
                                    }
                                    else if (visitor.value.Char.Equals('\n'))
                                    {
                                        tops.Clear();
                                        tops2.Clear();
                                        fsizeList.Clear();
                                    }
                                    else if (visitor.ix == characters.Count() - 1)
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var minFirst = tops.First();
                                        var minLast = tops2.Last();
                                        var result = (minLast - minFirst);
                                        extractedWidth.Append(Convert.ToInt32(result));
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        extractedPosx.Append(Convert.ToInt32(minFirst));
                                        var posy = System.Convert.ToInt32(width - visitor.value.Box.Right);
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines) + ">");
                                    }
                                    else
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var fsize = System.Convert.ToInt32(visitor.value.FontSize);
                                        fsizeList.Add(fsize);
                                    }
                                }
                                CloseTrailingLine(sb, extractedWidth, extractedFsize, extractedPosx, characters.Last().Char,
                                    Convert.ToInt32(width - characters.Last().Box.Right), dnlines);
                            }
                            else
                            {
                                sb.Clear();
                            }
                        }
                        else if (175 <= rotation && rotation <= 185)
                        {
                            var xTop = characters.ToList().OrderBy(o => o.Box.Top).ToList().Max(o => o.Box.Top);
                            var xRight = characters.ToList().OrderBy(o => o.Box.Right).ToList().Max(o => o.Box.Right);
                            var xBottom = characters.ToList().OrderBy(o => o.Box.Bottom).ToList().Min(o => o.Box.Bottom);
                            var xLeft = characters.ToList().OrderBy(o => o.Box.Left).ToList().Min(o => o.Box.Left);
                            var mrX = xTop - xBottom;
                            var mrY = xRight - xLeft;
                            var mrResult = mrX * mrY;
                            var mxResult = height * width;
                            var percentResult = (Decimal.Divide(mrResult, mxResult)) * 100;
                            if (percentResult > 40)
                            {
                                foreach (var visitor in characters.Select((value, ix) => new { ix, value }))
                                {
                                    var nextChar = ' ';
                                    var backChar = ' ';
                                    double backcharFsize = 0.0;
                                    if ((visitor.ix + 1) < characters.Count())
                                    {
                                        nextChar = characters.ElementAt(visitor.ix + 1).Char;
                                    }
                                    if ((visitor.ix - 1) > 0)
                                    {
                                        backChar = characters.ElementAt(visitor.ix - 1).Char;
                                        backcharFsize = characters.ElementAt(visitor.ix - 1).FontSize * Constants.ScaleFactor;
                                    }
                                    tops.Add(visitor.value.Box.Right);

                                    if (!visitor.value.Char.Equals('\r') || !visitor.value.Char.Equals(' '))
                                    {
                                        tops2.Add(visitor.value.Box.Left);
                                    }

                                    if (visitor.value.Char.Equals('\r'))
                                    {
                                        dnlines++;
                                        var minFirst = tops2.First();
                                        var minLast = tops.Last();
                                        // On a 612-wide page, a word whose first Left is 500 and
                                        // last Right is 460 gets width 500-460 = 40 and posx
                                        // 612-500 = 112.
                                        var result = (minFirst - minLast);
                                        extractedWidth.Append(Convert.ToInt32(result));
                                        extractedPosx.Append(Convert.ToInt32(width - minFirst));
                                        var posy = System.Convert.ToInt32(visitor.value.Box.Bottom);
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        tops.Clear();
                                        tops2.Clear();
                                        fsizeList.Clear();
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines - 1) + ">\n\t\t<dline" + dnlines +
                                                  ">\n\t\t\t<text>");
                                        extractedWidth.Clear();
                                        extractedPosx.Clear();
                                        extractedFsize.Clear();
                                    }
                                    else if (visitor.value.Char.Equals(' '))
                                    {
                                        if (!nextChar.Equals('\r') && !backChar.Equals('\n'))
                                        {
                                            var minFirst = tops2.First();
                                            var minLast = tops.Last();
                                            var result = (minFirst - minLast);
                                            extractedWidth.Append(Convert.ToInt32(result) + " ");
                                            extractedPosx.Append(Convert.ToInt32(width - minFirst) + " ");
                                            tops.Clear();
                                            tops2.Clear();
                                            sb.Append(XmlText(visitor.value.Char));
                                            extractedFsize.Append(Convert.ToInt32(backcharFsize) + " ");
                                        }

                                        fsizeList.Clear();
                                    }
                                    else if (visitor.value.Char.Equals('\n'))
                                    {
                                        tops.Clear();
                                        tops2.Clear();
                                        fsizeList.Clear();
                                    }
                                    else if (visitor.ix == characters.Count() - 1)
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var minFirst = tops2.First();
                                        var minLast = tops.Last();
                                        var result = (minFirst - minLast);
                                        extractedWidth.Append(Convert.ToInt32(result));
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        extractedPosx.Append(Convert.ToInt32(width - minFirst));
                                        var posy = Convert.ToInt32(visitor.value.Box.Bottom);
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines) + ">");
                                    }
                                    else
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var fsize = System.Convert.ToInt32(visitor.value.FontSize);
                                        fsizeList.Add(fsize);
                                    }
                                }
                                CloseTrailingLine(sb, extractedWidth, extractedFsize, extractedPosx, characters.Last().Char,
                                    Convert.ToInt32(characters.Last().Box.Bottom), dnlines);
                            }
                            else
                            {
                                sb.Clear();
                            }
                        }
                        else
                        {
                            var xTop = characters.ToList().OrderBy(o => o.Box.Top).ToList().Max(o => o.Box.Top);
                            var xRight = characters.ToList().OrderBy(o => o.Box.Right).ToList().Max(o => o.Box.Right);
                            var xBottom = characters.ToList().OrderBy(o => o.Box.Bottom).ToList().Min(o => o.Box.Bottom);
                            var xLeft = characters.ToList().OrderBy(o => o.Box.Left).ToList().Min(o => o.Box.Left);
                            var mrX = xTop - xBottom;
                            var mrY = xRight - xLeft;
                            var mrResult = mrX * mrY;
                            var mxResult = height * width;
                            var percentResult = (Decimal.Divide(mrResult, mxResult)) * 100;
                            if (percentResult > 40)
                            {
                                foreach (var visitor in characters.Select((value, ix) => new { ix, value }))
                                {
                                    var nextChar = ' ';
                                    var backChar = ' ';
                                    double backcharFsize = 0.0;
                                    if ((visitor.ix + 1) < characters.Count())
                                    {
                                        nextChar = characters.ElementAt(visitor.ix + 1).Char;
                                    }
                                    if ((visitor.ix - 1) > 0)
                                    {
                                        backChar = characters.ElementAt(visitor.ix - 1).Char;
                                        backcharFsize = characters.ElementAt(visitor.ix - 1).FontSize * Constants.ScaleFactor;
                                    }
                                    // Because the ending space or '\r' is added to tops before the
                                    // check below, a width spans from the first character's Left
                                    // to the Left of the character that ends the word. For "Hi "
                                    // with Lefts 100, 108 and 116, the width is 16 and posx is
                                    // 100.
                                    tops.Add(visitor.value.Box.Left);

                                    if (!visitor.value.Char.Equals('\r') || !visitor.value.Char.Equals(' '))
                                    {
                                        tops2.Add(visitor.value.Box.Bottom);
                                    }

                                    if (visitor.value.Char.Equals('\r'))
                                    {
                                        dnlines++;
                                        var minFirst = tops.First();
                                        var minLast = tops.Last();
                                        var resultX = (minLast - minFirst);
                                        // A difference of 0 writes no width entry for that word;
                                        // posx and fsize are still written.
                                        if (resultX != 0)
                                        {
                                            extractedWidth.Append(Convert.ToInt32(resultX));
                                        }
                                        extractedPosx.Append(Convert.ToInt32(minFirst));
                                        // On a 792-high page, a line whose '\r' has Bottom 100
                                        // gets posy 692.
                                        var posy = System.Convert.ToInt32(height - visitor.value.Box.Bottom);
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        tops.Clear();
                                        fsizeList.Clear();
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines - 1) + ">\n\t\t<dline" + dnlines +
                                                  ">\n\t\t\t<text>");
                                        extractedWidth.Clear();
                                        extractedPosx.Clear();
                                        extractedFsize.Clear();
                                    }
                                    else if (visitor.value.Char.Equals(' '))
                                    {
                                        if (!nextChar.Equals('\r') && !backChar.Equals('\n'))
                                        {
                                            var minFirst = tops.First();
                                            var minLast = tops.Last();
                                            var resultX = (minLast - minFirst);
                                            if (resultX != 0)
                                            {
                                                extractedWidth.Append(Convert.ToInt32(resultX) + " ");
                                            }

                                            extractedPosx.Append(Convert.ToInt32(minFirst) + " ");
                                            tops.Clear();
                                            sb.Append(XmlText(visitor.value.Char));
                                            extractedFsize.Append(Convert.ToInt32(backcharFsize) + " ");
                                        }

                                        fsizeList.Clear();
                                    }
                                    else if (visitor.value.Char.Equals('\n'))
                                    {
                                        tops.Clear();
                                        fsizeList.Clear();
                                    }
                                    else if (visitor.ix == characters.Count() - 1)
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var minFirst = tops.First();
                                        // For the page's final word the end is this character's
                                        // own Right edge, since no ending space or '\r' follows.
                                        var minLast = visitor.value.Box.Right;
                                        var resultX = (minLast - minFirst);
                                        if (resultX != 0)
                                        {
                                            extractedWidth.Append(Convert.ToInt32(resultX));
                                        }
                                        extractedFsize.Append(Convert.ToInt32(backcharFsize));
                                        extractedPosx.Append(Convert.ToInt32(minFirst));
                                        var posy = System.Convert.ToInt32(height - visitor.value.Box.Bottom);
                                        sb.Append("</text>\n\t\t\t<width>");
                                        sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                                        sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                                        sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                                        sb.Append(posy + "</posy>");
                                        sb.Append("\n\t\t</dline" + (dnlines) + ">");
                                    }
                                    else
                                    {
                                        sb.Append(XmlText(visitor.value.Char));
                                        var fsize = System.Convert.ToInt32(visitor.value.FontSize);
                                        fsizeList.Add(fsize);
                                    }
                                }
                                CloseTrailingLine(sb, extractedWidth, extractedFsize, extractedPosx, characters.Last().Char,
                                    Convert.ToInt32(height - characters.Last().Box.Bottom), dnlines);
                            }
                            else
                            {
                                sb.Clear();
                            }
                        }
                        // The page's dlines are appended after the page1 opener and after any
                        // earlier pages.
                        endres = endres + sb;
                    }
                    else
                    {
                        // On the first page the "<text><page1>" opener is removed, so plain-text
                        // output holds only characters.
                        endres = i == 0 ? string.Empty : endres;
                        StringBuilder sb = new StringBuilder();
                        StringBuilder sbx = new StringBuilder();
                        StringBuilder sbz = new StringBuilder();
                        // Around 180°, the words of each line are rebuilt in reverse order by
                        // inserting each one at the front. A line is emitted at '\n' and at the end
                        // of the page.
                        if (175 <= rotation && rotation <= 185)
                        {
                            characters.OrderBy(y => y.Box.Top);
                            foreach (var visitor in characters.Select((value, ix) => new { ix, value }))
                            {
                                // sbz collects the current word; sbx collects the line being
                                // rebuilt.
                                sbz.Append(visitor.value.Char);
                                if (visitor.value.Char.Equals(' '))
                                {
                                    int length = sbz.Length - 1;
                                    sbz.Remove(length, 1);
                                    // Each finished word goes in front of the words gathered so
                                    // far: "ab cd\n" becomes "cd\nab ".
                                    sbx.Insert(0, sbz.Append(' '));
                                    sbz.Clear();
                                }
                                else if (visitor.value.Char.Equals('\n'))
                                {
                                    // The newline stays attached to the last word of the line,
                                    // which now comes first.
                                    sbx.Insert(0, sbz);
                                    sb.Append(sbx);
                                    sbx.Clear();
                                    sbz.Clear();
                                }
                            }
                            // Whatever remains after the final character forms the last line,
                            // added the same way.
                            sbx.Insert(0, sbz);
                            sb.Append(sbx);
                        }
                        else
                        {
                            // Other angles keep the reader's character order, control characters
                            // included.
                            foreach (var visitor in characters.Select((value, ix) => new { ix, value }))
                            {
                                sb.Append(visitor.value.Char);
                            }
                        }
                        endres = endres + sb;
                    }
                }
            }
            // Plain-text output gets no closing tags.
            if (isXml)
            {
                endres = anyCharacters ? endres + "\n\t</page1>\n</text>" : string.Empty;
            }
        }

        /// <summary>
        /// A page character as the OCR XML holds its text: '&', '<' and '>' as entities, as
        /// AutoCorrect writes them, so the dline XML parses.
        /// </summary>
        private static string XmlText(char c) => c == '&' ? "&amp;" : c == '<' ? "&lt;" : c == '>' ? "&gt;" : c.ToString();

        /// <summary>
        /// Closes the open dline when the page ends in whitespace, using whatever width, fsize and
        /// posx entries are still buffered and the posy given by the caller.
        /// </summary>
        private static void CloseTrailingLine(StringBuilder sb, StringBuilder extractedWidth, StringBuilder extractedFsize,
            StringBuilder extractedPosx, char lastChar, int posy, int dnlines)
        {
            // A page ending in '\r', ' ' or '\n' never reaches the last-character branch, so its
            // open dline is closed here.
            if (lastChar.Equals('\r') || lastChar.Equals(' ') || lastChar.Equals('\n'))
            {
                sb.Append("</text>\n\t\t\t<width>");
                sb.Append(extractedWidth + "</width>\n\t\t\t<fsize>");
                sb.Append(extractedFsize + "</fsize>\n\t\t\t<posx>");
                sb.Append(extractedPosx + "</posx>\n\t\t\t<posy>");
                sb.Append(posy + "</posy>");
                sb.Append("\n\t\t</dline" + dnlines + ">");
            }
        }

        #region RE ASSAMBLE XML RESULT
        /// <summary>
        /// Parses a dline XML, splits every line into words, each with its own width, fsize and
        /// posx and the line's posy, and then regroups consecutive words that share fsize and posy
        /// into new lines. The regrouped lines are written as dline1, dline2 and so on under a
        /// single page1 element. Around 180 degrees the words of each line are taken in reverse
        /// order.
        /// </summary>
        public static void ReassambleXmlResult
            (string xml, int angle, out string reassambledXml)
        {
            // This default is what the caller receives if the XML has no page elements.
            reassambledXml = "<text></text>";

            List<DocumentProcessor.ExtractedData> extractedData = new List<DocumentProcessor.ExtractedData>();
            List<DocumentProcessor.ExtractedData> reextractedData = new List<DocumentProcessor.ExtractedData>();

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch anything external, such as a DTD
                // named in the document.
                doc.XmlResolver = null;
                Utils utils = new Utils();
                // Every '&' is escaped before parsing, so an entity in the input, such as the
                // "&lt;" that ExtractingTextFromPdf writes for '<', stays literal text, as the OCR
                // XML holds it.
                string correctXmlText = xml.Replace(@"&", @"&amp;");
                doc.LoadXml(correctXmlText);
                // The root's children are the page elements; their children are dlines, and each
                // dline holds text, width, fsize, posx and posy.
                XmlNodeList _xnl = doc.DocumentElement?.ChildNodes;
                if (_xnl == null)
                {
                    Environment.Exit(1);
                }

                // Each page element is walked through its dline children, then its words are
                // regrouped and written out.
                foreach (XmlNode xnl in _xnl)
                {
                    foreach (XmlNode xn in xnl)
                    {
                        var _text = "";
                        var _width = "";
                        var _fsize = "";
                        var _posx = "";
                        var _posy = "";

                        // Children with any other name are ignored; a missing one leaves its value
                        // empty.
                        foreach (XmlNode node in xn)
                        {
                            if (node.Name == "text") { _text = node.InnerText.Trim(); }
                            if (node.Name == "width") { _width = node.InnerText.Trim(); }
                            if (node.Name == "fsize") { _fsize = node.InnerText.Trim(); }
                            if (node.Name == "posx") { _posx = node.InnerText.Trim(); }
                            if (node.Name == "posy") { _posy = node.InnerText.Trim(); }
                        }
                        // Splitting an empty string still yields one empty entry, so a dline with
                        // no text adds one empty word.
                        string[] textArr = System.Text.RegularExpressions.Regex.Split(_text, @"\s+");
                        string[] widthArr = System.Text.RegularExpressions.Regex.Split(_width, @"\s+");
                        string[] fsizeArr = System.Text.RegularExpressions.Regex.Split(_fsize, @"\s+");
                        string[] posxArr = System.Text.RegularExpressions.Regex.Split(_posx, @"\s+");

                        // Word count drives the indexing; widthArr, fsizeArr and posxArr each need
                        // at least as many entries, or an IndexOutOfRangeException is raised,
                        // which the XmlException handler below does not catch.
                        var counting = textArr.Length;
                        // Words "c b a" with posx "10 20 30" are added as a/30, b/20, c/10.
                        if (175 <= angle && angle <= 185)
                        {
                            for (int i = 0; i < counting; i++)
                            {
                                int countingRev = counting - 1 - i;
                                extractedData.Add(new DocumentProcessor.ExtractedData()
                                {
                                    Text = textArr[countingRev],
                                    Width = widthArr[countingRev],
                                    Fsize = fsizeArr[countingRev],
                                    Posx = posxArr[countingRev],
                                    Posy = _posy
                                });
                            }
                        }
                        else
                        {
                            // Other angles keep document order, word n with entry n of each list.
                            for (int i = 0; i < counting; i++)
                            {
                                extractedData.Add(new DocumentProcessor.ExtractedData()
                                {
                                    Text = textArr[i],
                                    Width = widthArr[i],
                                    Fsize = fsizeArr[i],
                                    Posx = posxArr[i],
                                    Posy = _posy
                                });
                            }
                        }
                    }


                    // These hold the fsize and posy of the next word; they start as a single space
                    // and keep the last values seen once no next word exists.
                    var lines2Fsize = " ";
                    var lines2Posy = " ";
                    var textTemp = new StringBuilder();
                    var widthTemp = new StringBuilder();
                    var posxTemp = new StringBuilder();

                    extractedData.OrderByDescending(o => o.Posy).ToList();

                    foreach (var visitor in extractedData.Select((value, ix) => new { ix, value }))
                    {
                        // Looks one word ahead so a line can be closed at the last word before a
                        // change.
                        if (extractedData.Count() > (visitor.ix + 1))
                        {
                            lines2Fsize = extractedData.ElementAt(visitor.ix + 1).Fsize;
                            lines2Posy = extractedData.ElementAt(visitor.ix + 1).Posy;
                        }

                        // Words are added to the open line first, so the word that triggers the
                        // close is the last one in it.
                        textTemp.Append(visitor.value.Text + " ");
                        widthTemp.Append(visitor.value.Width + " ");
                        posxTemp.Append(visitor.value.Posx + " ");
                        var linesPosy = visitor.value.Posy;
                        // A line closes when the next word differs in fsize or posy, or at the
                        // last word. Words (12, 700), (12, 700), (12, 680) give the lines "w1 w2"
                        // and "w3". Only neighbours are merged; a later word with the same posy
                        // starts a new line.
                        if (!visitor.value.Fsize.Equals(lines2Fsize) || linesPosy.Equals(lines2Posy) == false ||
                            visitor.ix == extractedData.Count() - 1)
                        {
                            // The closed line takes its fsize and posy from its last word; width
                            // and posx keep one entry per word, separated by spaces.
                            reextractedData.Add(new DocumentProcessor.ExtractedData
                            {
                                Text = textTemp.ToString().Trim(),
                                Width = widthTemp.ToString().Trim(),
                                Fsize = visitor.value.Fsize,
                                Posx = posxTemp.ToString().Trim(),
                                Posy = visitor.value.Posy
                            });
                            textTemp.Clear();
                            widthTemp.Clear();
                            posxTemp.Clear();
                        }
                    }


                    // Text is written as read from InnerText, which decoded the extra &amp; added
                    // before parsing, so "a &lt; b" in the input stays "a &lt; b" in the output.
                    var newXml = new StringBuilder();
                    newXml.AppendLine("<text>\r\n\t<page1>");
                    foreach (var visitor in reextractedData.Select((value, ix) => new { ix, value }))
                    {
                        // dline numbering starts at 1 and runs in the order lines were closed.
                        const int countingStart = 1;
                        int countingCurrent = visitor.ix + countingStart;
                        newXml.Append("\t\t<dline" + countingCurrent + ">\n\t\t\t<text>" + visitor.value.Text +
                                      "</text>" + "\r\n\t\t\t<width>" + visitor.value.Width + "</width>" + "\r\n\t\t\t<fsize>" +
                                      visitor.value.Fsize + "</fsize>" + "\r\n\t\t\t<posx>" + visitor.value.Posx + "</posx>" +
                                      "\r\n\t\t\t<posy>" + visitor.value.Posy + "</posy>" + "\r\n\t\t</dline" +
                                      countingCurrent + ">\n");
                    }

                    // The result replaces the "<text></text>" default only once a page has been
                    // processed.
                    newXml.AppendLine("\t</page1>\r\n</text>");
                    reassambledXml = newXml.ToString();
                }
            }

            catch (XmlException xe)
            {
                // XML syntax errors are rethrown as BraravikException with the parser's message.
                // Other exceptions pass through unchanged.
                throw new BraravikException("Failed to parse: {0}", xe.Message);
            }
        }
        #endregion
    }
}
