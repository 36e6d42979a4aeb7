/*
 * Puts a temp working folder in place, writes the recording script only on Unix when no client is
 * there, and registers the folder. It stages one mail with a text attachment as the active
 * explorer's only selected item, then loads the add-in, reads its one button's image and clicks
 * it. Output folders are listed before loading and after the click, so only folders the click
 * created are reported. The exit code is 0 only for exactly one such folder and no alerts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Constants = ZallaLor.Client.Common.Constants;

namespace OutlookHost
{
    /// <summary>
    /// mono OutlookHost.exe [install folder]
    /// Registers the install folder as the installer does, puts one mail with an attachment into Outlook's selection,
    /// loads the add-in and clicks its ribbon button, then lists the folder the add-in wrote for the desktop client.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var work = Path.Combine(Path.GetTempPath(), "OutlookHost");
            Directory.CreateDirectory(work);
            var installFolder = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(work, "Qualeto Client");
            // An existing DesktopClient.exe is never overwritten, and off Unix nothing is written,
            // so the wait below is skipped there.
            var recorder = !File.Exists(Path.Combine(installFolder, "DesktopClient.exe")) && Environment.OSVersion.Platform == PlatformID.Unix;
            if (recorder) Installation.WriteClientRecorder(installFolder);
            // Removes the previous run's record so that the wait below ends only on this run's
            // start.
            File.Delete(Path.Combine(installFolder, "started.txt"));
            Installation.Register(installFolder);

            var attachment = Path.Combine(work, "invoice.txt");
            File.WriteAllText(attachment, "Invoice 1001: 3 items, total 42.00");
            var outlook = new Application();
            var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = "Invoice 1001";
            mail.Body = "Please find the invoice attached.";
            mail.Sender = new AddressEntry("billing@example.com", "billing@example.com", OlAddressEntryUserType.olSmtpAddressEntry);
            mail.Recipients.Add("office@example.com");
            mail.CC = "accounts@example.com";
            mail.Attachments.Add(attachment);
            // Clearing first leaves the new mail as the only selected item.
            outlook.ActiveExplorer().ClearSelection();
            outlook.ActiveExplorer().AddToSelection(mail);

            // Taken before the add-in loads, so folders left by earlier runs are kept out of
            // written.
            var before = Directory.Exists(Constants.OutlookAddinFolder) ? Directory.GetDirectories(Constants.OutlookAddinFolder) : new string[0];
            var host = new OutlookHost();
            host.LoadAddIn();
            // Single throws unless the ribbon XML declares exactly one button.
            var button = host.ButtonIds.Single();
            using (var image = host.GetImage(button))
            {
                Console.WriteLine("Ribbon button " + button + ", image " + image.Width + "x" + image.Height);
            }
            host.Click(button);

            // Polls at most 50 times at 100 ms, about five seconds, because the click may return
            // before the script has written started.txt.
            for (var i = 0; recorder && i < 50 && !File.Exists(Path.Combine(installFolder, "started.txt")); i++) Thread.Sleep(100);
            var written = Directory.Exists(Constants.OutlookAddinFolder)
                ? Directory.GetDirectories(Constants.OutlookAddinFolder).Except(before).ToArray()
                : new string[0];
            foreach (var directory in written)
            {
                Console.WriteLine("Written: " + directory);
                foreach (var file in Directory.GetFiles(directory)) Console.WriteLine("  " + Path.GetFileName(file) + " (" + new FileInfo(file).Length + " bytes)");
            }
            return written.Length == 1 && host.Alerts.Count == 0 ? 0 : 1;
        }
    }
}
