using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;
using AForge.Math;
using AForge.Math.Geometry;
using Braravik.Engine.Standard.Models;

namespace Braravik.Engine.Standard
{
    /// <summary>
    ///  Optical Mark Recognition
    /// </summary>
    public class Omr : IDisposable
    {
        /// <summary>
        /// Perform OMR on bitmap image
        /// </summary>
        /// <returns></returns>
        /// <param name="bitmap"> Image to process</param>
        /// <param name="omrSensitivity">OMR sensitivity level</param>
        public bool DoOmr(Bitmap bitmap, OmrSensitivity omrSensitivity)
        {
            // Detects filled marks. A blob counts as a filled mark when it is fairly full but not
            // convex, which fits a round shaded bubble rather than a square or box.
            using (var ms = new MemoryStream())            
            {
                // Perform image processing
                var gray = new Grayscale(0.2125, 0.7154, 0.0721).Apply(bitmap);
                // Pixels at or above 100 become white. After the inversion below, dark ink becomes
                // the foreground that the blob counter looks for.
                bitmap = new Threshold(100).Apply(gray);
                gray.Dispose();
                new Invert().ApplyInPlace(bitmap);
                // Converted back to RGB because the blob filtering and median filters below are
                // applied to a colour image here.
                var thresholded = bitmap;
                bitmap = new GrayscaleToRGB().Apply(bitmap);
                thresholded.Dispose();
                // process filter
                var filter = new BlobsFiltering { MinWidth = 10, MinHeight = 10 };
                filter.ApplyInPlace(bitmap);
                new Median().ApplyInPlace(bitmap);

                // create blob counter
                BlobCounterBase bc = new BlobCounter();

                // process image with blob counter
                bc.ProcessImage(bitmap);

                // get image info about all found objects
                Blob[] blobs = bc.GetObjectsInformation();

                int result = 0;
                // These defaults apply only when the sensitivity is not one of the three cases
                // below.
                double lowerbound = 0.69, upperbound = 0.82;

                // A lower sensitivity widens the accepted fullness band. For example, Low accepts
                // fullness from 0.67 to 0.86, and High only from 0.7 to 0.8.
                switch(omrSensitivity)
                {
                    case OmrSensitivity.High:
                        lowerbound = 0.7;
                        upperbound = 0.8;
                        break;
                    case OmrSensitivity.Medium:
                        lowerbound = 0.68;
                        upperbound = 0.84;
                        break;
                    case OmrSensitivity.Low:
                        lowerbound = 0.67;
                        upperbound = 0.86;
                        break;
                }
                // For each blob
                for (int i = 0, n = blobs.Length; i < n; i++)
                {
                    // Get the current blob and retrieve edge points
                    List<IntPoint> edgePoints = bc.GetBlobsEdgePoints(blobs[i]);

                    // Check if blob can be the round mark
                    if (blobs[i].Fullness >= lowerbound && blobs[i].Fullness <= upperbound)
                    {
                        List<IntPoint> leftEdge; List<IntPoint> rightEdge;

                        // Left and right edges
                        bc.GetBlobsLeftAndRightEdges(blobs[i], out leftEdge, out rightEdge);

                        edgePoints.AddRange(leftEdge);
                        edgePoints.AddRange(rightEdge);

                        // Check if it is round shape
                        var shapeChecker = new SimpleShapeChecker();
                        List<IntPoint> corners;

                        // A blob that fails the convex polygon test is counted as round.
                        if (!shapeChecker.IsConvexPolygon(edgePoints, out corners))
                        {
                            result++;
                        }
                    }
                }
                // This disposes the filtered copy. The caller's original bitmap was replaced by
                // filter output and is not disposed here.
                bitmap.Dispose();
                // Exactly one mark must be found. Zero marks, or several marks, both read as not
                // filled.
                if (result == 1)
                    return true;
                else
                    return false;
            }
        }

        public void Dispose()
        {
        }
    }
}
