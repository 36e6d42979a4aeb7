// Stand-in for AForge.Math.Geometry.SimpleShapeChecker (AForge is not served). IsConvexPolygon takes a
// blob's edge points, finds the corners of their convex hull (dropping hull points that lie within the
// allowed distortion of the line through their neighbours) and says the points form a convex polygon
// when at most four corners remain and every edge point lies within that distortion of the outline.
// A round mark keeps many corners, so it is not a polygon.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AForge.Math.Geometry
{
    public class SimpleShapeChecker
    {
        public float MinAcceptableDistortion { get; set; } = 0.5f;

        public float RelativeDistortionLimit { get; set; } = 0.03f;

        public bool IsConvexPolygon(List<IntPoint> edgePoints, out List<IntPoint> corners)
        {
            corners = Hull(edgePoints.Distinct().ToList());
            if (corners.Count < 3)
                return false;
            var width = corners.Max(p => p.X) - corners.Min(p => p.X);
            var height = corners.Max(p => p.Y) - corners.Min(p => p.Y);
            var limit = System.Math.Max(MinAcceptableDistortion, RelativeDistortionLimit * (width + height) / 2);
            while (corners.Count > 3)
            {
                var best = -1;
                var bestDistance = double.MaxValue;
                for (var i = 0; i < corners.Count; i++)
                {
                    var d = Distance(corners[i], corners[(i + corners.Count - 1) % corners.Count], corners[(i + 1) % corners.Count]);
                    if (d < bestDistance)
                    {
                        bestDistance = d;
                        best = i;
                    }
                }

                if (bestDistance > limit)
                    break;
                corners.RemoveAt(best);
            }

            var outline = corners;
            return corners.Count <= 4 && edgePoints.All(p =>
                Enumerable.Range(0, outline.Count).Min(i => Distance(p, outline[i], outline[(i + 1) % outline.Count])) <= limit);
        }

        // Distance from p to the segment a-b.
        private static double Distance(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var lengthSquared = dx * dx + dy * dy;
            var t = lengthSquared == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            double ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
            return System.Math.Sqrt(ex * ex + ey * ey);
        }

        // Monotone chain convex hull, counter-clockwise, without collinear points.
        private static List<IntPoint> Hull(List<IntPoint> points)
        {
            var sorted = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
                return sorted;
            var hull = new List<IntPoint>();
            for (var pass = 0; pass < 2; pass++)
            {
                var start = hull.Count;
                foreach (var p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }

                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }

            return hull;
        }

        private static long Cross(IntPoint o, IntPoint a, IntPoint b) =>
            (long)(a.X - o.X) * (b.Y - o.Y) - (long)(a.Y - o.Y) * (b.X - o.X);
    }
}
