/*
 * Turns the current user's Explorer policy values NoDrives and DisallowRun into drive roots such
 * as "C:\". Each value is read as a bit mask, bit 0 for A through bit 25 for Z. ParseSum splits
 * each mask into powers of two, GetDriveList maps them to letters, and the merged list goes into
 * the static DrivesToFilter. That field stays empty until PopulateDrivesToFilter runs.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZallaLor.Client.UserControls.Helpers
{
    internal static class GroupPolicyDrive
    {
        public static void PopulateDrivesToFilter()
        {
            // create possible list of 26 drives a-z
            List<double> drives = new List<double>();
            // Index i holds 2^i, so a power's position in this list is its letter's offset from A.
            for (int i = 0; i < 26; i++)
                drives.Add(Math.Pow(2, i));

            RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer");
            // Without the policy key, DrivesToFilter keeps its earlier contents.
            if (key == null) return;
            object?objDriveRestriction = key.GetValue("NoDrives");
            // An absent value counts as 0, which ParseSum meets at once as an empty sum, so no
            // drive is listed for it.
            double driveRestriction = objDriveRestriction != null ? Convert.ToDouble(objDriveRestriction) : 0;
            List<string> drivesToFilter = GetDriveList(drives, driveRestriction);

            object?objDeny = key.GetValue("DisallowRun");
            double deny = objDeny != null ? Convert.ToDouble(objDeny) : 0;

            // Equal masks give the same letters, so this step is skipped; otherwise only letters
            // not yet listed are added, which avoids duplicates.
            if (deny != driveRestriction)
            {
                foreach (string?deniedDrive in GetDriveList(drives, deny).Where(drive => drivesToFilter.Contains(drive) == false))
                    drivesToFilter.Add(deniedDrive);
            }

            DrivesToFilter = drivesToFilter;
        }

        public static List<string> DrivesToFilter = new List<string>();

        /// <summary>
        /// The folder itself when its drive is not filtered, else the root of the first ready drive that is not.
        /// </summary>
        public static DirectoryInfo GetFirstDirectoryInfoInDrivesNotMatch(List<string> drivesToFilter, string path)
        {
            if (!drivesToFilter.Any(drive => path.StartsWith(drive, StringComparison.OrdinalIgnoreCase)))
            {
                return new DirectoryInfo(path);
            }

            // Roots are matched without case against the stored "X:\" strings; FirstOrDefault
            // yields null when every ready drive is filtered.
            return DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory)
                .FirstOrDefault(root => !drivesToFilter.Contains(root.FullName, StringComparer.OrdinalIgnoreCase));
        }

        private static List<string> GetDriveList(List<double> numbers, double target)
        {
            List<double> result = ParseSum(numbers, target, new List<double>());
            List<string> possibleDrives = new List<string>();
            foreach (double value in result)
            {
                // Example: mask 5 decomposes to [1, 4]; IndexOf gives 0 and 2, so the roots are
                // "A:\" and "C:\".
                int driveIndex = numbers.IndexOf(value);
                char driveLetter = (char)('A' + driveIndex);
                possibleDrives.Add("" + driveLetter + ":\\");
            }
            return possibleDrives;
        }


        /// <summary>
        /// Depth-first search for a subset summing to target; it returns partial on an exact hit
        /// and null once the sum overshoots.
        /// </summary>
        private static List<double>? ParseSum(IReadOnlyList<double> numbers, double target, List<double>? partial)
        {
            double total = partial.Sum();
            if (total == target)
            {
                return partial;
            }

            if (total > target)
            {
                return null;
            }

            for (int i = 0; i < numbers.Count; i++)
            {
                List<double> listnumbers = new List<double>();
                double n = numbers[i];
                // Numbers are powers of two, so only a bit still missing from the target can be part of the sum.
                if (((long)(target - total) & (long)n) == 0)
                    continue;
                // Only later elements are passed down, so no power is used twice within one sum.
                for (int j = i + 1; j < numbers.Count; j++)
                {
                    listnumbers.Add(numbers[j]);

                }
                List<double> p = new List<double>(partial);
                p.Add(n);
                List<double> result = ParseSum(listnumbers, target, p);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
