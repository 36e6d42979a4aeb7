/*
 * Exports the one selected Outlook mail to a folder for the desktop client and starts that client
 * on it. The constructor finds the client's install folder in the registry, and the ribbon button
 * calls OnTextButton, which runs ProcessAttachments. That method names the folder after a hash of
 * the mail's EntryID and recreates it. It saves the body as a .doc, every attachment, and a text
 * file of base64-encoded address and subject fields, then launches the client on the folder.
 * Failures are logged and shown through ShowAlert, and the partly written folder is removed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Win32;
using NLog;
using OutlookApp = Microsoft.Office.Interop.Outlook.Application;
using NativeResources = ZallaLor.Client.OutlookAddIn.Properties.Resources;

namespace ZallaLor.Client.OutlookAddIn
{
    [ComVisible(true)]
    public class SvRibbon : IRibbonExtensibility
    {
        private IRibbonUI _svRibbon;
        /// <summary>
        /// Full path of DesktopClient.exe, or null when no install folder was found; ShellOk blocks
        /// every export while it is null or blank.
        /// </summary>
        private readonly string _desktopClient;
        private char[] _illegalPathCharacters;
        /// <summary>
        /// Read from each recipient in ProcessMetadata to build the To list.
        /// </summary>
        private const string PrSmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private const string AlertCaption = "Qualeto";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // Shows the add-in's messages; in Outlook that is the WPF Alert window. A host without WPF (Mono) sets its own.
        internal static Action<string, string> ShowAlert = (caption, message) => Alert.Show(caption, message);
        
        /// <summary>
        /// Checks the machine-wide 64-bit registry view first and uses its folder only when
        /// "Installed for all users" parses as true. Otherwise it falls back to the current user's
        /// key, and returns null when neither key exists. Any exception is written to the event
        /// log, shown, and rethrown, so the constructor fails as well.
        /// </summary>
        public static string GetShellPath()
        {
            try
            {
                using (var k = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    var key = k.OpenSubKey(Common.Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
                    if (key != null && bool.Parse(key.GetValue("Installed for all users").ToString()))
                        return (string)key.GetValue("Installation Folder");
                }

                using (var k = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                {
                    var key = k.OpenSubKey(Common.Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
                    if (key != null) return (string)key.GetValue("Installation Folder");
                }
            }
            catch (Exception e)
            {
                var eventLog = new EventLog();
                eventLog.WriteEntry(e.Message, EventLogEntryType.Error);

                ShowAlert(AlertCaption, e.Message);
                throw;
            }
            return null;
        }

        public SvRibbon()
        {
            _illegalPathCharacters = Path.GetInvalidPathChars();
            var shellPath = GetShellPath();
            // A null shell path is kept as a null client path, so ShellOk can report the missing
            // install later instead of the constructor throwing.
            _desktopClient = shellPath == null ? null : Path.Combine(shellPath, "DesktopClient.exe");
        }

        /// <summary>
        /// The ribbonId is ignored: every ribbon gets the same embedded XML, or null when no
        /// resource of that name exists.
        /// </summary>
        public string GetCustomUI(string ribbonId)
        {
            return GetResourceText("ZallaLor.Client.OutlookAddIn.SvRibbon.xml");
        }

        /// <summary>
        /// Catches every exception so none reaches Outlook; the user sees the message instead.
        /// </summary>
        public virtual void OnTextButton(IRibbonControl control)
        {
            try
            {
                ProcessAttachments();
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                ShowAlert(AlertCaption, e.Message);
            }
        }

        /// <summary>
        /// Returns null when the embedded image is missing.
        /// </summary>
        public Bitmap Icon(IRibbonControl control)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZallaLor.Client.OutlookAddIn.Qualeto48.png"))
            {
                return stream == null ? null : new Bitmap(stream);
            }
        }

        private bool ShellOk()
        {
            if (!string.IsNullOrWhiteSpace(_desktopClient)) return true;
            ShowAlert(AlertCaption, NativeResources.CapturePackNotInstalled);
            return false;
        }

        /// <summary>
        /// Maps '/', '+', '=' and every invalid path character to '~' and keeps the rest; for
        /// example "ab+/c==" becomes "ab~~c~~".
        /// </summary>
        public string ReplacePath(string pathName)
        {
            var builder = new StringBuilder(pathName.Length);
            foreach (var t in pathName)
            {
                switch (t)
                {
                    case '/':
                        builder.Append('~');
                        continue;
                    case '+':
                        builder.Append('~');
                        continue;
                    case '=':
                        builder.Append('~');
                        continue;
                }

                builder.Append(_illegalPathCharacters.All(c => c != t) ? t : '~');
            }

            return builder.ToString();
        }

        /// <summary>
        /// The same EntryID always yields the same name, so exporting a mail again replaces its
        /// earlier folder. An MD5 hash is 16 bytes, so its base64 text is 24 characters ending in
        /// "==", which ReplacePath turns into "~~".
        /// </summary>
        private string GetId(string entryId)
        {
            var md5 = MD5.Create();
            var bytes = Encoding.Unicode.GetBytes(entryId);
            var hash = md5.ComputeHash(bytes);
            return ReplacePath(Convert.ToBase64String(hash));
        }

        public void ProcessAttachments()
        {
            if (!ShellOk()) return;

            string directory = null;
            try
            {
                var myapp = new OutlookApp();

                var selection = myapp.ActiveExplorer().Selection;

                // Exactly one selected item is required; zero and several items each get their own
                // message.
                if (selection.Count == 0)
                {
                    ShowAlert(AlertCaption, NativeResources.NoAttachments);
                    return;
                }

                if (selection.Count > 1)
                {
                    ShowAlert(AlertCaption, NativeResources.SelectOne);
                    return;
                }

                // An item that is not a MailItem is skipped, so selecting one such item writes
                // nothing and launches nothing.
                foreach (var s in selection)
                {
                    if (!(s is Microsoft.Office.Interop.Outlook.MailItem)) continue;
                    var mail = s as Microsoft.Office.Interop.Outlook.MailItem;
                    var id = GetId(mail.EntryID);
                    directory = Path.Combine(Common.Constants.OutlookAddinFolder, id);

                    // Clearing a folder left by an earlier export of the same mail keeps old files
                    // out of the new export.
                    if (Directory.Exists(directory))
                    {
                        DeleteDirectory(directory);
                    }

                    Directory.CreateDirectory(directory);

                    mail.SaveAs(Path.Combine(directory, "EmailBody.doc"),
                        Microsoft.Office.Interop.Outlook.OlSaveAsType.olDoc);
                    foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in mail.Attachments)
                    {
                        // Attachment names come from the mail itself, so each one is passed
                        // through GetAttachmentPath before writing.
                        attachment.SaveAsFile(GetAttachmentPath(directory, attachment.FileName));
                    }

                    ProcessMetadata(mail, directory, id);
                    // The folder is quoted so a path with spaces reaches the client as one
                    // argument.
                    Process.Start(_desktopClient, "-o \"" + directory + "\"");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                ShowAlert(AlertCaption, e.Message);
                // directory is still null if the failure happened before a mail was reached;
                // CleanUp then returns at once because Directory.Exists is false for null.
                CleanUp(directory);
            }
        }

        /// <summary>
        /// Keeps only the last name component, so "..\x.txt" becomes "x.txt" inside the folder, and
        /// throws if the resolved path still lies outside it. The trailing separator on the base
        /// stops a sibling folder such as "C:\out2" from passing a prefix test against "C:\out".
        /// </summary>
        private static string GetAttachmentPath(string directory, string fileName)
        {
            var baseDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(Path.Combine(baseDirectory, Path.GetFileName(fileName) ?? string.Empty));
            if (!path.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Invalid attachment file name: " + fileName);
            return path;
        }

        /// <summary>
        /// Best effort only: errors are swallowed so the alert for the original failure is the only
        /// one the user sees.
        /// </summary>
        private void CleanUp(string directory)
        {
            if (!Directory.Exists(directory)) return;
            try
            {
                Directory.Delete(directory, true);
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Clears attributes such as read-only first, because File.Delete fails on read-only files.
        /// Subfolders are emptied recursively, so the final non-recursive Directory.Delete finds
        /// the folder empty. Any error propagates to the caller.
        /// </summary>
        private static void DeleteDirectory(string targetDirectory)
        {
            if (!Directory.Exists(targetDirectory))
                return;

            var files = Directory.GetFiles(targetDirectory);
            var dirs = Directory.GetDirectories(targetDirectory);

            foreach (var file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (var dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(targetDirectory, false);
        }

        /// <summary>
        /// A null input returns null, so a missing field is written as its key with an empty value.
        /// </summary>
        public static string ToBase64(string text)
        {
            if (text == null)
                return null;

            var data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// An Exchange sender ("EX") is resolved to an SMTP address through its ExchangeUser or,
        /// for other entry types, through the same MAPI property used for recipients. Any other
        /// sender type already carries its address. Returns null when the sender or the Exchange
        /// user cannot be found.
        /// </summary>
        static string GetSenderSMTPAddress(Microsoft.Office.Interop.Outlook._MailItem mail)
        {
            if (mail == null)
            {
                throw new ArgumentNullException("mail");
            }

            if (mail.SenderEmailType == "EX")
            {
                Microsoft.Office.Interop.Outlook.AddressEntry sender = mail.Sender;
                if (sender == null)
                {
                    return null;
                }
                else
                {
                    if (sender.AddressEntryUserType ==
                            Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry ||
                        sender.AddressEntryUserType ==
                            Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                    {
                        //Use the ExchangeUser object PrimarySMTPAddress
                        Microsoft.Office.Interop.Outlook.ExchangeUser exchUser = sender.GetExchangeUser();
                        return exchUser != null ? exchUser.PrimarySmtpAddress : null;
                    }
                    else
                    {
                        return sender.PropertyAccessor.GetProperty(
                            "http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string;
                    }
                }
            }
            else
            {
                return mail.SenderEmailAddress;
            }
        }

        private static void ProcessMetadata(Microsoft.Office.Interop.Outlook._MailItem mailItem, string directory, string fileName)
        {
            var to = new StringBuilder();
            foreach (Microsoft.Office.Interop.Outlook.Recipient recipient in mailItem.Recipients)
            {
                var accessor = recipient.PropertyAccessor;
                to.Append($"{accessor.GetProperty(PrSmtpAddress).ToString()};");

            }

            var from = GetSenderSMTPAddress(mailItem);

            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("EMAILTO=" + ToBase64(to.ToString()));
            stringBuilder.AppendLine("EMAILFROM=" + ToBase64(from));
            stringBuilder.AppendLine("EMAILCC=" + ToBase64(mailItem.CC));
            stringBuilder.AppendLine("EMAILBCC=" + ToBase64(mailItem.BCC));
            stringBuilder.AppendLine("EMAILSUBJECT=" + ToBase64(mailItem.Subject));
            // Base64 output contains only ASCII characters, so the ASCII encoding keeps every
            // value intact.
            File.WriteAllText(Path.Combine(directory, fileName + ".txt"), stringBuilder.ToString(), Encoding.ASCII);
        }

        #region Ribbon Callbacks

        public void Ribbon_Load(IRibbonUI ribbonUi)
        {
            _svRibbon = ribbonUi;
        }
        #region Helpers

        /// <summary>
        /// Matches names case-insensitively, skips a match whose stream is null, and returns null
        /// when nothing matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            var asm = Assembly.GetExecutingAssembly();
            var resourceNames = asm.GetManifestResourceNames();
            foreach (var t in resourceNames)
            {
                if (string.Compare(resourceName, t, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var stream = asm.GetManifestResourceStream(t);
                    if (stream == null) continue;
                    using (var resourceReader = new StreamReader(stream))
                    {
                        return resourceReader.ReadToEnd();
                    }
                }
            }
            return null;
        }
        #endregion

        #endregion
    }
}
