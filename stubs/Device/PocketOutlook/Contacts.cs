// Stands in for Pocket Outlook's contacts (POOM): contact items, their properties, the contact
// card that edits and deletes them, the contacts folder and its change events, over the
// stand-in's device data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Device;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// A contact. Property changes are kept in the object until Update writes them to the store.
    /// </summary>
    public class Contact
    {
        private ContactData data;
        private ContactPropertyCollection properties;

        /// <summary>
        /// Throws when the store holds no contact with this id.
        /// </summary>
        public Contact(ItemId itemId) : this(DeviceData.FindContact(itemId))
        {
        }

        internal Contact(ContactData data)
        {
            if (data == null)
                throw new ArgumentException("The contact is not in the store.");
            this.data = data;
            properties = new ContactPropertyCollection(new Dictionary<ContactProperty, string>(data.Properties));
        }

        public ItemId ItemId
        {
            get { return new ItemId(data.Id); }
        }

        public string FileAs
        {
            get { return data.FileAs; }
        }

        public ContactPropertyCollection Properties
        {
            get { return properties; }
        }

        public bool HasPicture
        {
            get { return !string.IsNullOrEmpty(data.Picture); }
        }

        public Bitmap Picture
        {
            get { return HasPicture ? new Bitmap(DeviceData.FilePath(data.Picture)) : null; }
        }

        /// <summary>
        /// Writes the properties to the store and raises ItemChanged.
        /// </summary>
        public void Update()
        {
            DeviceData.UpdateContact(data, properties.values);
        }

        /// <summary>
        /// Shows the contact card: the name and the phone and e-mail fields can be edited. Done (or
        /// Enter) saves them and raises ItemChanged, Delete removes the contact and raises
        /// ItemDeleted, Escape leaves the contact as it was.
        /// </summary>
        public void ShowDialog()
        {
            StandInForm form = new StandInForm(FileAs);
            FlowLayoutPanel fields = form.Add(new FlowLayoutPanel(), DockStyle.Fill);
            fields.FlowDirection = FlowDirection.TopDown;
            fields.WrapContents = false;
            fields.AutoScroll = true;
            TextBox name = Field(fields, "FileAs", FileAs);
            Dictionary<ContactProperty, TextBox> boxes = new Dictionary<ContactProperty, TextBox>();
            foreach (ContactProperty p in Enum.GetValues(typeof(ContactProperty)))
                if (p != ContactProperty.WorkTelephoneNumber)
                    boxes[p] = Field(fields, p.ToString(), (string)properties[p]);
            form.Accept = delegate
            {
                data.FileAs = name.Text;
                foreach (KeyValuePair<ContactProperty, TextBox> b in boxes)
                    properties[b.Key] = b.Value.Text;
                Update();
                form.Close();
            };
            form.SoftKey("Done", form.Accept);
            form.SoftKey("Delete", delegate
            {
                DeviceData.DeleteContact(data);
                form.Close();
            });
            form.Show();
        }

        /// <summary>
        /// A field of the card: its name above a box holding its value.
        /// </summary>
        static TextBox Field(Control card, string name, string value)
        {
            Label label = new Label();
            label.Text = name;
            label.AutoSize = true;
            card.Controls.Add(label);
            TextBox box = new TextBox();
            box.Width = 200;
            box.Text = value;
            card.Controls.Add(box);
            return box;
        }

        internal static bool IsPhone(ContactProperty property)
        {
            return (int)property < (int)ContactProperty.Email1Address;
        }
    }

    /// <summary>
    /// Contact fields, one bit each, so a mask of several can be tested; WorkTelephoneNumber is
    /// the mask of the business numbers.
    /// </summary>
    public enum ContactProperty
    {
        MobileTelephoneNumber = 0x1,
        MobileTelephoneNumber2 = 0x2,
        PersonalCellularNumber = 0x4,
        PersonalCellularNumber2 = 0x8,
        PersonalCellularNumber3 = 0x10,
        BusinessCellularNumber = 0x20,
        BusinessCellularNumber2 = 0x40,
        BusinessCellularNumber3 = 0x80,
        BusinessTelephoneNumber = 0x100,
        BusinessTelephoneNumber2 = 0x200,
        HomeTelephoneNumber = 0x400,
        HomeTelephoneNumber2 = 0x800,
        Telephone = 0x1000,
        Telephone2 = 0x2000,
        Telephone3 = 0x4000,
        WorkTelephoneNumber = BusinessTelephoneNumber | BusinessTelephoneNumber2,
        Email1Address = 0x100000,
        Email2Address = 0x200000,
        Email3Address = 0x400000
    }

    /// <summary>
    /// Kinds of phone number, as masks of the ContactProperty fields of each kind.
    /// </summary>
    [Flags]
    public enum PhoneNumberProperty
    {
        Mobile = 0xFF,
        Work = 0x300,
        Home = 0xC00,
        OtherTelephone = 0x7000,
        BusinessFax = 0x8000,
        HomeFax = 0x10000
    }

    /// <summary>
    /// A contact's fields: a string, or null when empty.
    /// </summary>
    public class ContactPropertyCollection
    {
        internal Dictionary<ContactProperty, string> values;

        internal ContactPropertyCollection(Dictionary<ContactProperty, string> values)
        {
            this.values = values;
        }

        public object this[ContactProperty property]
        {
            get
            {
                string value;
                return values.TryGetValue(property, out value) ? value : null;
            }
            set
            {
                if (string.IsNullOrEmpty((string)value))
                    values.Remove(property);
                else
                    values[property] = (string)value;
            }
        }
    }

    public class ContactFolder
    {
        private PimFolderNotification notification;
        private ContactCollection items;

        internal ContactFolder()
        {
            items = new ContactCollection(this);
        }

        /// <summary>
        /// Items raises its events only once this is set.
        /// </summary>
        public PimFolderNotification Notification
        {
            get { return notification; }
            set { notification = value; }
        }

        public ContactCollection Items
        {
            get { return items; }
        }
    }

    [Flags]
    public enum PimFolderNotification
    {
        NewAndChanged = 2
    }

    public class ContactCollection
    {
        public event PimItemEventHandler ItemAdded;
        public event PimItemEventHandler ItemChanged;
        public event PimItemEventHandler ItemDeleted;

        internal ContactCollection(ContactFolder folder)
        {
            DeviceData.ContactAdded += delegate(object sender, PimItemEventArgs e)
            {
                if (folder.Notification != 0 && ItemAdded != null)
                    ItemAdded(this, e);
            };
            DeviceData.ContactChanged += delegate(object sender, PimItemEventArgs e)
            {
                if (folder.Notification != 0 && ItemChanged != null)
                    ItemChanged(this, e);
            };
            DeviceData.ContactDeleted += delegate(object sender, PimItemEventArgs e)
            {
                if (folder.Notification != 0 && ItemDeleted != null)
                    ItemDeleted(this, e);
            };
        }
    }

    public delegate void PimItemEventHandler(object sender, PimItemEventArgs e);

    public class PimItemEventArgs : EventArgs
    {
        private ItemId itemId;

        internal PimItemEventArgs(ItemId itemId)
        {
            this.itemId = itemId;
        }

        public ItemId ItemId
        {
            get { return itemId; }
        }
    }
}
