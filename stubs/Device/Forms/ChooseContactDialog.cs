// Stands in for the phone's contact chooser: a plain list of the stand-in's contacts and then,
// unless only a contact is wanted, of the chosen contact's phone numbers.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Device;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.WindowsMobile.Forms
{
    /// <summary>
    /// Up/Down move, Enter chooses, Escape cancels.
    /// </summary>
    public class ChooseContactDialog : IDisposable
    {
        private bool chooseContactOnly;
        private bool choosePropertyOnly;
        private bool allowNewContactSelection;
        private ContactProperty[] requiredProperties;
        private Contact selectedContact;
        private string title = "Contacts";
        private string selectedPropertyValue;
        private Form owner;
        private StandInForm form;
        private ListBox list;
        private List<object> entries = new List<object>();

        public bool ChooseContactOnly
        {
            get { return chooseContactOnly; }
            set { chooseContactOnly = value; }
        }

        public bool ChoosePropertyOnly
        {
            get { return choosePropertyOnly; }
            set { choosePropertyOnly = value; }
        }

        /// <summary>
        /// Offers a "New contact" entry that creates a contact, asking its name.
        /// </summary>
        public bool AllowNewContactSelection
        {
            get { return allowNewContactSelection; }
            set { allowNewContactSelection = value; }
        }

        /// <summary>
        /// Masks of the phone fields offered; null offers every phone field.
        /// </summary>
        public ContactProperty[] RequiredProperties
        {
            get { return requiredProperties; }
            set { requiredProperties = value; }
        }

        /// <summary>
        /// Set before ShowDialog, the dialog offers only that contact's numbers.
        /// </summary>
        public Contact SelectedContact
        {
            get { return selectedContact; }
            set { selectedContact = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string SelectedPropertyValue
        {
            get { return selectedPropertyValue; }
        }

        public Form Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public DialogResult ShowDialog()
        {
            form = new StandInForm(title);
            list = form.Add(new ListBox(), DockStyle.Fill);
            list.DoubleClick += delegate { form.Accept(); };
            if (selectedContact != null && !chooseContactOnly)
                ListProperties();
            else
                ListContacts();
            return form.ShowDialog(owner);
        }

        private void ListContacts()
        {
            Clear(null);
            if (allowNewContactSelection)
            {
                entries.Add(null);
                list.Items.Add("<New contact>");
            }
            // Every contact is listed here, even one that has none of RequiredProperties. The
            // phone's chooser shows only the contacts that have at least one of the required
            // properties; in this stub those properties only filter the number list.
            List<ContactData> contacts = new List<ContactData>(DeviceData.Contacts);
            contacts.Sort(delegate(ContactData a, ContactData b) { return string.Compare(a.FileAs, b.FileAs); });
            foreach (ContactData c in contacts)
            {
                entries.Add(c);
                list.Items.Add(c.FileAs);
            }
            Select();
            form.Accept = delegate
            {
                if (list.SelectedIndex < 0)
                    return;
                ContactData c = (ContactData)entries[list.SelectedIndex];
                if (c == null && (c = NewContact()) == null)
                    return;
                selectedContact = new Contact(c);
                if (chooseContactOnly)
                    form.DialogResult = DialogResult.OK;
                else
                    ListProperties();
            };
        }

        private void ListProperties()
        {
            Clear(selectedContact.FileAs);
            foreach (KeyValuePair<ContactProperty, string> p in selectedContact.Properties.values)
                if (Contact.IsPhone(p.Key) && Required(p.Key))
                {
                    entries.Add(p.Value);
                    list.Items.Add(p.Key + ": " + p.Value);
                }
            Select();
            form.Accept = delegate
            {
                if (list.SelectedIndex < 0)
                    return;
                selectedPropertyValue = (string)entries[list.SelectedIndex];
                form.DialogResult = DialogResult.OK;
            };
        }

        private bool Required(ContactProperty property)
        {
            if (requiredProperties == null)
                return true;
            foreach (ContactProperty mask in requiredProperties)
                if ((mask & property) != 0)
                    return true;
            return false;
        }

        private void Clear(string subtitle)
        {
            form.Text = subtitle == null ? title : title + ": " + subtitle;
            entries.Clear();
            list.Items.Clear();
        }

        private void Select()
        {
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        /// <summary>
        /// Asks the new contact's name and creates it; null when cancelled.
        /// </summary>
        private ContactData NewContact()
        {
            using (StandInForm ask = new StandInForm("New contact"))
            {
                TextBox name = ask.Add(new TextBox(), DockStyle.Top);
                ask.Accept = delegate { ask.DialogResult = DialogResult.OK; };
                if (ask.ShowDialog(form) != DialogResult.OK || name.Text.Trim() == "")
                    return null;
                return DeviceData.AddContact(name.Text.Trim());
            }
        }

        public void Dispose()
        {
            if (form != null)
                form.Dispose();
        }
    }
}
