// Stands in for the phone's own storage: its contacts database, SMS message store and call log,
// kept in one plain XML file named by the environment variable BETTERSMS_DEVICE, and for the
// phone network's SMS delivery: text files dropped into the folder "incoming" beside that file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Telephony;

namespace Device
{
    /// <summary>
    /// One SMS of the store; Flags are the MAPI message flags (1 read, 8 unsent, 0x20 from me).
    /// </summary>
    internal class SmsData
    {
        public int Id;
        public int Folder;
        public Recipient From;
        public List<Recipient> To = new List<Recipient>();
        public string Body;
        public DateTime Received;
        public DateTime LastModified;
        public int Flags;

        public byte[] Key
        {
            get { return DeviceData.Key(Id, 'M'); }
        }
    }

    /// <summary>
    /// One contact: object id, name, properties by ContactProperty and an optional picture file.
    /// </summary>
    internal class ContactData
    {
        public int Id;
        public string FileAs;
        public string Picture;
        public Dictionary<ContactProperty, string> Properties = new Dictionary<ContactProperty, string>();
    }

    /// <summary>
    /// The device data, loaded on first use and written back after every change.
    /// </summary>
    internal static class DeviceData
    {
        public static readonly string[] FolderNames = { "Inbox", "Sent Items", "Outbox", "Drafts", "Deleted Items" };
        public const int Inbox = 0, SentItems = 1, Outbox = 2, Drafts = 3, DeletedItems = 4;
        const string TimeFormat = "yyyy-MM-ddTHH:mm:ss";

        static string path;
        static List<ContactData> contacts;
        static List<SmsData> messages;
        static List<CallDetails> calls;
        static int lastMessageId;
        static Control ui;
        static Timer incomingTimer;

        /// <summary>
        /// Raised on the UI thread when a contact is created, updated or deleted.
        /// </summary>
        public static event PimItemEventHandler ContactAdded, ContactChanged, ContactDeleted;

        public static List<ContactData> Contacts
        {
            get { Load(); return contacts; }
        }

        public static List<SmsData> Messages
        {
            get { Load(); return messages; }
        }

        public static List<CallDetails> Calls
        {
            get { Load(); return calls; }
        }

        /// <summary>
        /// Reads the file BETTERSMS_DEVICE names, once, and again when the variable names another.
        /// </summary>
        static void Load()
        {
            string file = Environment.GetEnvironmentVariable("BETTERSMS_DEVICE");
            if (path != null && path == file)
                return;
            if (string.IsNullOrEmpty(file))
                throw new InvalidOperationException("BETTERSMS_DEVICE names no device data file");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            contacts = new List<ContactData>();
            messages = new List<SmsData>();
            calls = new List<CallDetails>();
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("contact"))
            {
                ContactData c = new ContactData();
                c.Id = int.Parse(e.GetAttribute("id"));
                c.FileAs = e.GetAttribute("fileAs");
                c.Picture = e.GetAttribute("picture");
                foreach (XmlElement p in e.SelectNodes("property"))
                    c.Properties[(ContactProperty)Enum.Parse(typeof(ContactProperty), p.GetAttribute("name"))] = p.InnerText;
                contacts.Add(c);
            }
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("sms"))
            {
                SmsData m = new SmsData();
                m.Id = int.Parse(e.GetAttribute("id"));
                m.Folder = Array.IndexOf(FolderNames, e.GetAttribute("folder"));
                if (m.Folder < 0)
                    throw new FormatException("sms " + m.Id + ": unknown folder \"" + e.GetAttribute("folder") + "\"");
                XmlElement from = e["from"];
                if (from != null)
                    m.From = new Recipient(from.GetAttribute("address"), from.GetAttribute("name"));
                foreach (XmlElement to in e.SelectNodes("to"))
                    m.To.Add(new Recipient(to.GetAttribute("address"), to.GetAttribute("name")));
                m.Body = e["body"].InnerText;
                m.Received = Time(e.GetAttribute("received"));
                m.LastModified = Time(e.GetAttribute("lastModified"));
                m.Flags = (e.HasAttribute("flags") ? int.Parse(e.GetAttribute("flags")) & ~1 : 0)
                    | (XmlConvert.ToBoolean(e.GetAttribute("read")) ? 1 : 0);
                messages.Add(m);
                lastMessageId = Math.Max(lastMessageId, m.Id);
            }
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("call"))
                calls.Add(new CallDetails(
                    (CallType)Enum.Parse(typeof(CallType), e.GetAttribute("type")),
                    (CallerIDType)Enum.Parse(typeof(CallerIDType), e.GetAttribute("callerId")),
                    e.HasAttribute("name") ? e.GetAttribute("name") : null,
                    e.HasAttribute("number") ? e.GetAttribute("number") : null,
                    Time(e.GetAttribute("start")), Time(e.GetAttribute("end"))));
            path = file;
            if (ui != null)
                Directory.CreateDirectory(FilePath("incoming"));
        }

        static DateTime Time(string s)
        {
            return DateTime.ParseExact(s, TimeFormat, CultureInfo.InvariantCulture);
        }

        static string Time(DateTime t)
        {
            return t.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the whole device data back to its file.
        /// </summary>
        public static void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter w = XmlWriter.Create(path, settings))
            {
                w.WriteStartElement("device");
                foreach (ContactData c in contacts)
                {
                    w.WriteStartElement("contact");
                    w.WriteAttributeString("id", c.Id.ToString(CultureInfo.InvariantCulture));
                    w.WriteAttributeString("fileAs", c.FileAs);
                    if (!string.IsNullOrEmpty(c.Picture))
                        w.WriteAttributeString("picture", c.Picture);
                    foreach (KeyValuePair<ContactProperty, string> p in c.Properties)
                    {
                        w.WriteStartElement("property");
                        w.WriteAttributeString("name", p.Key.ToString());
                        w.WriteString(p.Value);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                foreach (SmsData m in messages)
                {
                    w.WriteStartElement("sms");
                    w.WriteAttributeString("id", m.Id.ToString(CultureInfo.InvariantCulture));
                    w.WriteAttributeString("folder", FolderNames[m.Folder]);
                    w.WriteAttributeString("received", Time(m.Received));
                    w.WriteAttributeString("lastModified", Time(m.LastModified));
                    w.WriteAttributeString("read", XmlConvert.ToString((m.Flags & 1) != 0));
                    if ((m.Flags & ~1) != 0)
                        w.WriteAttributeString("flags", (m.Flags & ~1).ToString(CultureInfo.InvariantCulture));
                    if (m.From != null)
                        WriteRecipient(w, "from", m.From);
                    foreach (Recipient r in m.To)
                        WriteRecipient(w, "to", r);
                    w.WriteElementString("body", m.Body);
                    w.WriteEndElement();
                }
                foreach (CallDetails c in calls)
                {
                    w.WriteStartElement("call");
                    w.WriteAttributeString("type", c.CallType.ToString());
                    w.WriteAttributeString("callerId", c.CallerIDType.ToString());
                    if (c.Name != null)
                        w.WriteAttributeString("name", c.Name);
                    if (c.Number != null)
                        w.WriteAttributeString("number", c.Number);
                    w.WriteAttributeString("start", Time(c.StartTime));
                    w.WriteAttributeString("end", Time(c.EndTime));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        static void WriteRecipient(XmlWriter w, string element, Recipient r)
        {
            w.WriteStartElement(element);
            w.WriteAttributeString("address", r.Address);
            w.WriteAttributeString("name", r.Name);
            w.WriteEndElement();
        }

        /// <summary>
        /// A store entry id: 16 bytes, the number in the first four, then the kind ('M' message,
        /// 'F' folder).
        /// </summary>
        public static byte[] Key(int n, char kind)
        {
            byte[] key = new byte[16];
            BitConverter.GetBytes(n).CopyTo(key, 0);
            key[4] = (byte)kind;
            return key;
        }

        public static SmsData FindSms(ItemId id)
        {
            foreach (SmsData m in Messages)
                if (new ItemId(m.Key).Equals(id))
                    return m;
            return null;
        }

        public static ContactData FindContact(ItemId id)
        {
            foreach (ContactData c in Contacts)
                if (new ItemId(c.Id).Equals(id))
                    return c;
            return null;
        }

        /// <summary>
        /// The first contact with a phone property whose digits equal those of number; with
        /// ignoreCountryCode one may also end with the other and be up to 3 digits (a country
        /// code) longer. Leading zeros (trunk or international prefix) are not compared.
        /// </summary>
        public static ContactData MatchContact(string number, bool ignoreCountryCode)
        {
            string a = Digits(number);
            if (a.Length == 0)
                return null;
            foreach (ContactData c in Contacts)
                foreach (KeyValuePair<ContactProperty, string> p in c.Properties)
                {
                    if (!Contact.IsPhone(p.Key))
                        continue;
                    string b = Digits(p.Value);
                    if (a == b || ignoreCountryCode && b.Length > 0
                        && (a.EndsWith(b) && a.Length - b.Length <= 3 || b.EndsWith(a) && b.Length - a.Length <= 3))
                        return c;
                }
            return null;
        }

        static string Digits(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in s)
                if (char.IsDigit(ch))
                    sb.Append(ch);
            return sb.ToString().TrimStart('0');
        }

        public static ContactData AddContact(string fileAs)
        {
            ContactData c = new ContactData();
            foreach (ContactData o in Contacts)
                c.Id = Math.Max(c.Id, o.Id);
            c.Id++;
            c.FileAs = fileAs;
            contacts.Add(c);
            Save();
            RaiseContact(ContactAdded, c);
            return c;
        }

        public static void UpdateContact(ContactData c, Dictionary<ContactProperty, string> properties)
        {
            c.Properties = new Dictionary<ContactProperty, string>(properties);
            Save();
            RaiseContact(ContactChanged, c);
        }

        public static void DeleteContact(ContactData c)
        {
            contacts.Remove(c);
            Save();
            RaiseContact(ContactDeleted, c);
        }

        static void RaiseContact(PimItemEventHandler handler, ContactData c)
        {
            ItemId id = new ItemId(c.Id);
            Post(delegate
            {
                if (handler != null)
                    handler(null, new PimItemEventArgs(id));
            });
        }

        /// <summary>
        /// A message id not given before in this run, as MAPI never reuses an entry id.
        /// </summary>
        public static int NextMessageId()
        {
            Load();
            return ++lastMessageId;
        }

        /// <summary>
        /// A picture path as given, relative ones taken from the data file's folder.
        /// </summary>
        public static string FilePath(string file)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), file);
        }

        /// <summary>
        /// Called on the UI thread when the program opens its session: store and contact changes
        /// are raised there from then on, and files in "incoming" are delivered as new SMS.
        /// </summary>
        public static void Attach()
        {
            if (ui != null)
                return;
            Load();
            Directory.CreateDirectory(FilePath("incoming"));
            ui = new Control();
            IntPtr handle = ui.Handle;
            incomingTimer = new Timer();
            incomingTimer.Interval = 1000;
            incomingTimer.Tick += new EventHandler(incomingTimer_Tick);
            incomingTimer.Enabled = true;
        }

        /// <summary>
        /// Runs action later on the UI thread, or at once before Attach.
        /// </summary>
        public static void Post(MethodInvoker action)
        {
            if (ui == null)
                action();
            else
                ui.BeginInvoke(action);
        }

        /// <summary>
        /// Runs action a second later on the UI thread, or at once before Attach.
        /// </summary>
        public static void Later(MethodInvoker action)
        {
            if (ui == null)
            {
                action();
                return;
            }
            Timer timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += delegate
            {
                timer.Dispose();
                action();
            };
            timer.Enabled = true;
        }

        /// <summary>
        /// Each file in "incoming": first line the sender's number, the rest the body.
        /// </summary>
        static void incomingTimer_Tick(object sender, EventArgs e)
        {
            string[] files = Directory.GetFiles(FilePath("incoming"));
            Array.Sort(files);
            foreach (string file in files)
            {
                string text;
                try
                {
                    text = File.ReadAllText(file);
                    File.Delete(file);
                }
                catch (IOException)
                {
                    continue; // still being written: next tick
                }
                int nl = text.IndexOf('\n');
                string number = (nl < 0 ? text : text.Substring(0, nl)).Trim();
                string body = nl < 0 ? "" : text.Substring(nl + 1).TrimEnd('\r', '\n');
                MessageStore.Receive(number, body);
            }
        }
    }
}
