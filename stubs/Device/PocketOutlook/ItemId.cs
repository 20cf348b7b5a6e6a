// Stands in for Pocket Outlook's item identifier: a MAPI entry id (byte[]) for messages and
// folders, a POOM object id (int) for contacts.
using System;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Identifies a store item; equal when the values are equal.
    /// </summary>
    public class ItemId
    {
        private object value;

        public ItemId(byte[] entryId)
        {
            value = entryId;
        }

        internal ItemId(int oid)
        {
            value = oid;
        }

        public object Value
        {
            get { return value; }
        }

        public override bool Equals(object obj)
        {
            ItemId other = obj as ItemId;
            if ((object)other == null)
                return false;
            byte[] a = value as byte[];
            byte[] b = other.value as byte[];
            if (a == null || b == null)
                return value.Equals(other.value);
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            byte[] a = value as byte[];
            if (a == null)
                return value.GetHashCode();
            int hash = 0;
            foreach (byte b in a)
                hash = hash * 31 + b;
            return hash;
        }

        public static bool operator ==(ItemId a, ItemId b)
        {
            return (object)a == null ? (object)b == null : a.Equals(b);
        }

        public static bool operator !=(ItemId a, ItemId b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            byte[] a = value as byte[];
            return a == null ? value.ToString() : BitConverter.ToString(a).Replace("-", "");
        }
    }
}
