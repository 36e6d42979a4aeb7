// Stand-in for Outlook's mail item and what hangs off it (Microsoft.Office.Interop.Outlook, not served): attachments
// keep the bytes of the file they were added from and save them again, recipients and address entries answer the MAPI
// SMTP-address property, and SaveAs(olDoc) writes the mail's header lines and body as text (no Word here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlSaveAsType
    {
        olDoc = 4
    }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeRemoteUserAddressEntry = 5,
        olSmtpAddressEntry = 30
    }

    public interface _MailItem
    {
        string EntryID { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        AddressEntry Sender { get; set; }
        string SenderEmailType { get; }
        string SenderEmailAddress { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        void SaveAs(string Path, object Type);
    }

    public interface MailItem : _MailItem
    {
    }

    public class MailItemClass : MailItem
    {
        private readonly Recipients _recipients = new Recipients();
        private readonly Attachments _attachments = new Attachments();

        public MailItemClass()
        {
            // Outlook leaves EntryID unset on a new item until it is saved or sent. This stub
            // gives each item an ID as soon as it is created.
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public string EntryID { get; private set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public AddressEntry Sender { get; set; }

        public string SenderEmailType
        {
            get { return Sender == null ? null : Sender.Type; }
        }

        public string SenderEmailAddress
        {
            get { return Sender == null ? null : Sender.Address; }
        }

        public Recipients Recipients
        {
            get { return _recipients; }
        }

        public Attachments Attachments
        {
            get { return _attachments; }
        }

        public void SaveAs(string Path, object Type)
        {
            // Outlook can also save as .msg, plain text, HTML and other types. This stub accepts
            // only olDoc and throws NotSupportedException for any other value, including a null
            // Type.
            if (!(Type is OlSaveAsType) || (OlSaveAsType)Type != OlSaveAsType.olDoc)
                throw new NotSupportedException("Save type " + Type);
            var text = new StringBuilder();
            text.AppendLine("From: " + SenderEmailAddress);
            foreach (Recipient recipient in _recipients)
                text.AppendLine("To: " + recipient.Address);
            if (!string.IsNullOrEmpty(CC)) text.AppendLine("Cc: " + CC);
            text.AppendLine("Subject: " + Subject);
            text.AppendLine();
            text.Append(Body);
            File.WriteAllText(Path, text.ToString(), Encoding.UTF8);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> _items = new List<Attachment>();

        public Attachment Add(object Source)
        {
            var path = (string)Source;
            var attachment = new Attachment(Path.GetFileName(path), File.ReadAllBytes(path));
            _items.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class Attachment
    {
        private readonly byte[] _data;

        internal Attachment(string fileName, byte[] data)
        {
            FileName = fileName;
            _data = data;
        }

        public string FileName { get; private set; }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, _data);
        }
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> _items = new List<Recipient>();

        public Recipient Add(string Name)
        {
            var recipient = new Recipient(Name);
            _items.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class Recipient
    {
        internal Recipient(string address)
        {
            Address = address;
            // For an Exchange recipient, Outlook gives an X.500 Address and exposes the SMTP
            // address only through this property. Here both are the same string passed to
            // Recipients.Add.
            PropertyAccessor = new PropertyAccessor(address);
        }

        public string Address { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }
    }

    /// <summary>An address book entry: Exchange entries carry an X.500 address and the user's SMTP address.</summary>
    public class AddressEntry
    {
        private readonly string _smtpAddress;

        public AddressEntry(string address, string smtpAddress, OlAddressEntryUserType userType)
        {
            Address = address;
            _smtpAddress = smtpAddress;
            AddressEntryUserType = userType;
            PropertyAccessor = new PropertyAccessor(smtpAddress);
        }

        public string Address { get; private set; }
        public OlAddressEntryUserType AddressEntryUserType { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }

        public string Type
        {
            get { return AddressEntryUserType == OlAddressEntryUserType.olSmtpAddressEntry ? "SMTP" : "EX"; }
        }

        public ExchangeUser GetExchangeUser()
        {
            return AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                   AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry
                ? new ExchangeUser(_smtpAddress)
                : null;
        }
    }

    public class ExchangeUser
    {
        internal ExchangeUser(string primarySmtpAddress)
        {
            PrimarySmtpAddress = primarySmtpAddress;
        }

        public string PrimarySmtpAddress { get; private set; }
    }

    /// <summary>Reads MAPI properties by schema name; only PR_SMTP_ADDRESS is held here.</summary>
    public class PropertyAccessor
    {
        private const string PrSmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private readonly string _smtpAddress;

        internal PropertyAccessor(string smtpAddress)
        {
            _smtpAddress = smtpAddress;
        }

        public object GetProperty(string SchemaName)
        {
            if (SchemaName == PrSmtpAddress && _smtpAddress != null) return _smtpAddress;
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
        }
    }
}
