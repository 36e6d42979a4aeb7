using System;
using System.IO;

namespace Qualeto.CSCommon
{
    public class FileUtils
    {
        public static string GetVersion(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
            return string.Format("{0}.{1}.{2}.{3}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
        }

        /// <summary>
        /// Determines if the two files are identical by comparing them in chunks of 8 bytes
        /// </summary>
        /// <param name="fileOne"></param>
        /// <param name="fileTwo"></param>
        /// <returns></returns>
        /// <exception cref="FileNotFoundException"></exception>
        public static bool FilesAreEqual(string fileOne, string fileTwo)
        {
            if (!File.Exists(fileOne))
            {
                throw new FileNotFoundException(fileOne);
            }
            if (!File.Exists(fileTwo))
            {
                throw new FileNotFoundException(fileTwo);
            }

            var first = new FileInfo(fileOne);
            var second = new FileInfo(fileTwo);

            if (first.Length != second.Length)
            {
                return false; //different file sizes
            }

            // Files of equal length are compared in 8-byte chunks. For example, 20 bytes gives
            // ceil(20 / 8) = 3 chunks, and two empty files give 0 iterations, so they count as
            // equal.
            int iterations = (int)Math.Ceiling((double)first.Length / 8.0);

            using (FileStream fs1 = first.OpenRead())
            using (FileStream fs2 = second.OpenRead())
            {
                byte[] one = new byte[8]; //create two chunk sized buffers
                byte[] two = new byte[8];

                for (int i = 0; i < iterations; i++)
                {
                    fs1.Read(one, 0, 8); //read out chunk sized batches of each file
                    fs2.Read(two, 0, 8);
                    if (BitConverter.ToInt64(one, 0) != BitConverter.ToInt64(two, 0))
                    {
                        return false; //break on first difference
                    }
                }
            }

            return true; //got through the whole file without a break, thus equal
        }
    }
}
