// Stand-in for AForge.Imaging.BlobCounter, BlobCounterBase and Blob (AForge is not served): labels the
// 8-connected groups of non-black pixels, and gives each blob's rectangle, area and fullness (area over
// rectangle area), its edge points and its left and right edges, as Braravik.Engine.Standard's Omr reads them.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AForge.Imaging
{
    public class Blob
    {
        public int ID { get; internal set; }

        public Rectangle Rectangle { get; internal set; }

        public int Area { get; internal set; }

        public double Fullness { get; internal set; }
    }

    public abstract class BlobCounterBase
    {
        private int[] _labels;
        private int _width;
        private List<Blob> _blobs = new List<Blob>();

        /// <summary>
        /// This stub reads any pixel format, converting the non-grey ones through 32 bpp, whereas
        /// AForge's BlobCounter throws UnsupportedImageFormatException for formats it does not
        /// handle.
        /// </summary>
        public void ProcessImage(Bitmap image)
        {
            Process(Pixels.Read(image));
        }

        internal void Process(Pixels pixels)
        {
            _width = pixels.Width;
            _labels = new int[pixels.Width * pixels.Height];
            _blobs = new List<Blob>();
            var stack = new Stack<int>();
            for (var start = 0; start < _labels.Length; start++)
            {
                if (_labels[start] != 0 || !IsObject(pixels, start))
                    continue;
                var blob = new Blob { ID = _blobs.Count + 1 };
                int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
                _labels[start] = blob.ID;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    var index = stack.Pop();
                    int x = index % _width, y = index / _width;
                    blob.Area++;
                    minX = System.Math.Min(minX, x);
                    maxX = System.Math.Max(maxX, x);
                    minY = System.Math.Min(minY, y);
                    maxY = System.Math.Max(maxY, y);
                    for (var dy = -1; dy <= 1; dy++)
                        for (var dx = -1; dx <= 1; dx++)
                        {
                            int nx = x + dx, ny = y + dy, next = ny * _width + nx;
                            if (nx < 0 || ny < 0 || nx >= pixels.Width || ny >= pixels.Height || _labels[next] != 0 || !IsObject(pixels, next))
                                continue;
                            _labels[next] = blob.ID;
                            stack.Push(next);
                        }
                }

                blob.Rectangle = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
                blob.Fullness = (double)blob.Area / (blob.Rectangle.Width * blob.Rectangle.Height);
                _blobs.Add(blob);
            }
        }

        private static bool IsObject(Pixels pixels, int index)
        {
            for (var c = 0; c < pixels.Channels; c++)
                if (pixels.Data[index * pixels.Channels + c] != 0)
                    return true;
            return false;
        }

        /// <summary>
        /// Before any image is processed this stub returns an empty array, where AForge throws.
        /// </summary>
        public Blob[] GetObjectsInformation() => _blobs.ToArray();

        internal IEnumerable<IntPoint> PointsOf(Blob blob)
        {
            var r = blob.Rectangle;
            for (var y = r.Top; y < r.Bottom; y++)
                for (var x = r.Left; x < r.Right; x++)
                    if (_labels[y * _width + x] == blob.ID)
                        yield return new IntPoint(x, y);
        }

        /// <summary>The leftmost and rightmost point of each row and the top and bottom point of each column.</summary>
        public List<IntPoint> GetBlobsEdgePoints(Blob blob)
        {
            var points = PointsOf(blob).ToList();
            GetBlobsLeftAndRightEdges(blob, out var left, out var right);
            var columns = points.GroupBy(p => p.X).SelectMany(g => new[] { g.OrderBy(p => p.Y).First(), g.OrderBy(p => p.Y).Last() });
            return left.Concat(right).Concat(columns).Distinct().ToList();
        }

        public void GetBlobsLeftAndRightEdges(Blob blob, out List<IntPoint> leftEdge, out List<IntPoint> rightEdge)
        {
            var rows = PointsOf(blob).GroupBy(p => p.Y).ToList();
            leftEdge = rows.Select(g => g.OrderBy(p => p.X).First()).ToList();
            rightEdge = rows.Select(g => g.OrderBy(p => p.X).Last()).ToList();
        }
    }

    public class BlobCounter : BlobCounterBase
    {
    }
}
