// Stands in for the phone's state and notification broker: system states computed from the
// stand-in's message store, and registry values watched for change.
using System;
using System.Windows.Forms;
using Device;
using Microsoft.Win32;

namespace InTheHand.WindowsMobile.Status
{
    /// <summary>
    /// The states the stand-in serves; each is the number of unread SMS in the Inbox.
    /// </summary>
    public enum SystemProperty
    {
        MessagingSmsUnread,
        PhoneWaitingMessages
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class ChangeEventArgs : EventArgs
    {
        private object newValue;

        internal ChangeEventArgs(object newValue)
        {
            this.newValue = newValue;
        }

        public object NewValue
        {
            get { return newValue; }
        }
    }

    /// <summary>
    /// A system state; Changed is raised on the UI thread when a store change alters its value.
    /// </summary>
    public class SystemState
    {
        private ChangeEventHandler changed;
        private int last;

        public SystemState(SystemProperty property)
        {
        }

        /// <summary>
        /// The value now, a boxed int.
        /// </summary>
        public object CurrentValue
        {
            get { return Unread(); }
        }

        public event ChangeEventHandler Changed
        {
            add
            {
                if (changed == null)
                {
                    last = Unread();
                    MessageStore.Changed += OnStoreChanged;
                }
                changed += value;
            }
            remove
            {
                changed -= value;
                if (changed == null)
                    MessageStore.Changed -= OnStoreChanged;
            }
        }

        private void OnStoreChanged(StoreChangeKind kind, byte[] id, byte[] folderId, byte[] oldFolderId)
        {
            int value = Unread();
            if (value == last)
                return;
            last = value;
            changed(this, new ChangeEventArgs(value));
        }

        private static int Unread()
        {
            int n = 0;
            foreach (SmsData m in DeviceData.Messages)
                if (m.Folder == DeviceData.Inbox && (m.Flags & 1) == 0)
                    n++;
            return n;
        }
    }

    /// <summary>
    /// A registry value, polled twice a second on the UI thread; Changed gives its new value.
    /// </summary>
    public class RegistryState : IDisposable
    {
        private string key;
        private string valueName;
        private object last;
        private Timer timer;

        public event ChangeEventHandler Changed;

        /// <summary>
        /// key is a full path starting with the root's name, e.g. HKEY_LOCAL_MACHINE\Software.
        /// </summary>
        public RegistryState(string key, string valueName)
        {
            this.key = key;
            this.valueName = valueName;
            last = Registry.GetValue(key, valueName, null);
            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            object value = Registry.GetValue(key, valueName, null);
            if (object.Equals(value, last))
                return;
            last = value;
            if (Changed != null)
                Changed(this, new ChangeEventArgs(value));
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
