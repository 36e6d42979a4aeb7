/*
 * Drives the Outlook add-in's ribbon button through the shared OutlookFixture. A selected mail is
 * saved into a folder named after a hash of its entry id, and the desktop client is started with
 * -o and that folder. The tests check the folder's files and the base64 header lines written for
 * the mail. They also check the alert shown when nothing is selected, and the cleanup when the
 * client can't start.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using ZallaLor.Client.Common;
using Xunit;

namespace ZallaLor.Client.OutlookAddIn.Tests
{
    /// <summary>
    /// IClassFixture gives every test here one OutlookFixture, so each test first resets the
    /// selection and alerts through Select.
    /// </summary>
    public class SvRibbonTests : IClassFixture<OutlookFixture>
    {
        private readonly OutlookFixture _outlook;

        public SvRibbonTests(OutlookFixture outlook)
        {
            _outlook = outlook;
        }

        /// <summary>
        /// Each mail has two To recipients, a CC, no BCC and one attachment written under the
        /// fixture's root.
        /// </summary>
        private MailItem NewMail(AddressEntry sender)
        {
            var mail = (MailItem)new Application().CreateItem(OlItemType.olMailItem);
            mail.Subject = "Order 77";
            mail.Body = "The order is attached.";
            mail.Sender = sender;
            mail.Recipients.Add("office@example.com");
            mail.Recipients.Add("desk@example.com");
            mail.CC = "accounts@example.com";
            var attachment = Path.Combine(_outlook.Root, "order.pdf");
            File.WriteAllBytes(attachment, new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2, 3 });
            mail.Attachments.Add(attachment);
            return mail;
        }

        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Hashes the UTF-16 bytes of the entry id with MD5 and base64-encodes the hash. It
        /// replaces '/', '+' and '=' with '~' to give a usable folder name. The 16-byte hash always
        /// gives 24 characters, the last two being '~' from the padding.
        /// </summary>
        private static string FolderName(string entryId)
        {
            var hash = MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(entryId));
            return Convert.ToBase64String(hash).Replace('/', '~').Replace('+', '~').Replace('=', '~');
        }

        [Fact]
        public void Button_SavesMailIntoFreshFolder_AndStartsClientWithIt()
        {
            var mail = _outlook.Select(NewMail(new AddressEntry("sales@example.com", "sales@example.com", OlAddressEntryUserType.olSmtpAddressEntry)));
            var id = FolderName(mail.EntryID);
            var directory = Path.Combine(Constants.OutlookAddinFolder, id);
            // A stale file in the target folder must be gone afterwards, since the assertion below
            // expects exactly the three saved files.
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "stale.txt"), "from an earlier run");

            var started = _outlook.ClickAndWaitForClient();

            Assert.Empty(_outlook.Host.Alerts);
            Assert.Equal(new[] { "-o", directory }, started);
            Assert.Equal(new[] { "EmailBody.doc", id + ".txt", "order.pdf" }.OrderBy(f => f), Directory.GetFiles(directory).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2, 3 }, File.ReadAllBytes(Path.Combine(directory, "order.pdf")));
            Assert.Contains("The order is attached.", File.ReadAllText(Path.Combine(directory, "EmailBody.doc")));
            // The To line joins the recipients with a trailing ';', and the empty BCC leaves its
            // value empty.
            Assert.Equal(new[]
            {
                "EMAILTO=" + B64("office@example.com;desk@example.com;"),
                "EMAILFROM=" + B64("sales@example.com"),
                "EMAILCC=" + B64("accounts@example.com"),
                "EMAILBCC=",
                "EMAILSUBJECT=" + B64("Order 77")
            }, File.ReadAllLines(Path.Combine(directory, id + ".txt")));
        }

        [Fact]
        public void ExchangeSender_IsWrittenWithPrimarySmtpAddress()
        {
            // For an Exchange entry, the written sender is the second constructor argument, the
            // SMTP address, not the first.
            var exchange = new AddressEntry("/o=Example/ou=Exchange/cn=Recipients/cn=jdoe", "jdoe@example.com", OlAddressEntryUserType.olExchangeUserAddressEntry);
            var mail = _outlook.Select(NewMail(exchange));

            var directory = _outlook.ClickAndWaitForClient()[1];

            var metadata = File.ReadAllLines(Path.Combine(directory, FolderName(mail.EntryID) + ".txt"));
            Assert.Equal("EMAILFROM=" + B64("jdoe@example.com"), metadata[1]);
        }

        [Fact]
        public void NoMailSelected_ShowsNoAttachmentsMessage_AndWritesNothing()
        {
            _outlook.Select();
            var before = Directory.Exists(Constants.OutlookAddinFolder) ? Directory.GetDirectories(Constants.OutlookAddinFolder).Length : 0;

            _outlook.Host.Click(_outlook.Button);

            Assert.Equal(new[] { "Mail must contain at least one attachment" }, _outlook.Host.Alerts);
            Assert.Equal(before, Directory.Exists(Constants.OutlookAddinFolder) ? Directory.GetDirectories(Constants.OutlookAddinFolder).Length : 0);
        }

        [Fact]
        public void ClientThatCannotStart_IsReported_AndFolderRemoved()
        {
            var mail = _outlook.Select(NewMail(new AddressEntry("sales@example.com", "sales@example.com", OlAddressEntryUserType.olSmtpAddressEntry)));
            // Points the registration at a folder with no client and calls ProcessAttachments
            // directly. The finally block restores the recorder's folder for the other tests.
            OutlookHost.Installation.Register(Path.Combine(_outlook.Root, "no-client"));
            try
            {
                new SvRibbon().ProcessAttachments();
            }
            finally
            {
                OutlookHost.Installation.Register(_outlook.InstallFolder);
            }

            Assert.Single(_outlook.Host.Alerts);
            Assert.False(Directory.Exists(Path.Combine(Constants.OutlookAddinFolder, FolderName(mail.EntryID))));
        }
    }
}
