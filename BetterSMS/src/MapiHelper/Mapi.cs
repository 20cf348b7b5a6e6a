/*
 * Declares native mh1.dll calls that send an SMS to one or several recipients, save a message to
 * drafts and subscribe to message store notifications. The classes below decode notification
 * bodies that arrive as raw pointers. EntryID copies a (count, pointer) pair out of native memory
 * into a managed byte array and bases equality and hashing on its contents. The _E notification
 * classes keep EntryIDs, while the _I classes wrap the same bytes in PocketOutlook ItemIds.
 * IsEqualMAPIUID and ItemIdKey work on the first 16 bytes of an ItemId.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;

namespace MapiHelper
{
	public static class Mapi
	{
		#region dll import
		[DllImport("mh1.dll")]
		public static extern bool SendSMS(string lpszFrom,
											string lpszToAddress,
											string lpszToName,
											string lpszMessage);

		[DllImport("mh1.dll")]
		public static extern bool SendSMSMR([In, Out] string[] recipientList, int recipientCount, string lpszFrom, string lpszMessagen, bool bUnicode);

		[DllImport("mh1.dll")]
		public static extern bool SaveToDraftsMR([In, Out] string[] recipientList, int recipientCount, string lpszFrom, string lpszMessage, bool bUnicode);


		/// <summary>
		/// Only the first 16 bytes are compared. A null id, or a value shorter than 16 bytes, gives
		/// false even for two identical short ids, and bytes after the sixteenth are ignored. A
		/// Value that is not a byte array makes the cast throw InvalidCastException.
		/// </summary>
		public static bool IsEqualMAPIUID(ItemId id1, ItemId id2)
		{
			if ((id1 == null) || (id2 == null))
				return false;

			byte[] _id1 = (byte[])id1.Value;
			byte[] _id2 = (byte[])id2.Value;
			if (_id1.Length < 16 || _id2.Length < 16)
				return false;

			for (int i = 0; i < 16; i++)
				if (_id1[i] != _id2[i])
					return false;

			return true;
		}

		/// <summary>
		/// Copies the first 16 bytes into a new array, or returns null when the value is shorter. A
		/// Value that is not a byte array makes the as-cast give null, so the Length access throws.
		/// </summary>
		public static byte[] ItemIdKey(ItemId id)
		{
			byte[] b = new byte[16];
			if ((id.Value as byte[]).Length >= 16)
			{
				for (int i = 0; i < 16; i++)
					b[i] = (id.Value as byte[])[i];
				return b;
			}
			return null;
		}
		#endregion
		#region mss
		internal class MessStore
		{
			/// <summary>
			/// SetLastError lets a failed call's error code be read with Marshal.GetLastWin32Error.
			/// </summary>
			[DllImport("MH1.dll", SetLastError = true)]
			public static extern IntPtr MessStoreAdvise(IntPtr lpNotifyProc, uint eventMask, string storeName);

			[DllImport("MH1.dll", SetLastError = true)]
			public static extern void MessStoreUnadvise(IntPtr lpASConnection);

			public MessStore()
			{

			}
		}

		#region Notification management
		/// <summary>
		/// Each value is a single bit, so several can be ORed into one event mask.
		/// </summary>
		public enum EEventMask : uint
		{
			fnevCriticalError = (uint)(0x00000001),
			fnevNewMail = (uint)(0x00000002),
			fnevObjectCreated = (uint)(0x00000004),
			fnevObjectDeleted = (uint)(0x00000008),
			fnevObjectModified = (uint)(0x00000010),
			fnevObjectMoved = (uint)(0x00000020),
			fnevObjectCopied = (uint)(0x00000040),
			fnevSearchComplete = (uint)(0x00000080),
			fnevTableModified = (uint)(0x00000100),
			fnevStatusObjectModified = (uint)(0x00000200),
			fnevReservedForMapi = (uint)(0x40000000),
			fnevExtended = (uint)(0x80000000)
		}

		/// <summary>
		/// Values run up from 1, so MAPI_FOLDER is 3, MAPI_MESSAGE 5 and MAPI_FORMINFO 12.
		/// </summary>
		internal enum ObjectType : uint
		{
			MAPI_STORE = 1,    /* message store */
			MAPI_ADDRBOOK,   /* address book */
			MAPI_FOLDER,     /* a folder */
			MAPI_ABCONT,     /* distribution list + address book container */
			MAPI_MESSAGE,    /* message */
			MAPI_MAILUSER,   /* recipient */
			MAPI_ATTACH,     /* attachment */
			MAPI_DISTLIST,   /* reserved - do not use */
			MAPI_PROFSECT,   /* reserved - do not use */
			MAPI_STATUS,     /* reserved - do not use */
			MAPI_SESSION,    /* reserved - do not use */
			MAPI_FORMINFO,   /* reserved - do not use */
		};

		internal class EntryID
		{
			#region data
			private byte[] id;

			private int hashcode;
			#endregion
			#region constructors
			/// <summary>
			/// Keeps the given array itself without copying it. The hash XORs every byte, so it
			/// lies in 0..255; for example {1, 2, 3} gives 1^2^3 = 0.
			/// </summary>
			public EntryID(byte[] id)
			{
				this.id = id;
				hashcode = 0;
				foreach (byte b in id)
					hashcode ^= b;
			}

			/// <summary>
			/// Reads a (count, pointer) pair: an int byte count, then a pointer one pointer size
			/// further on.
			/// </summary>
			public EntryID(IntPtr ptr)
			{
				// The bytes are copied into a managed array, so the EntryID no longer points at
				// native memory. The hash is XORed in the same loop, matching the byte-array
				// constructor.
				int size = Marshal.ReadInt32(ptr);
				id = new byte[size];
				// The pointer sits one pointer size past the count: at offset 4 with 4-byte
				// pointers, and at 8 with 8-byte pointers.
				IntPtr ptrEntryId = Marshal.ReadIntPtr(ptr + IntPtr.Size);
				for (int i = 0; i < size; i++)
					hashcode ^= id[i] = Marshal.ReadByte(ptrEntryId, i);
			}
			#endregion
			#region public properties
			public byte[] AsByteArray
			{
				get { return id; }
			}
			#endregion
			#region operators
			/// <summary>
			/// Two null operands still compare unequal, so a == b is false and a != b is true when
			/// both are null. Otherwise the lengths and then every byte must match.
			/// </summary>
			public static bool operator ==(EntryID a, EntryID b)
			{
				if (((object)a == null) || ((object)b == null))
					return false;
				byte[] bta = a.AsByteArray;
				byte[] btb = b.AsByteArray;
				int length = bta.Length;
				if (length != btb.Length)
					return false;
				for (int i = 0; i < length; i++)
				{
					if (bta[i] != btb[i])
						return false;
				}
				return true;
			}

			public static bool operator !=(EntryID a, EntryID b)
			{
				return !(a == b);
			}
			/// <summary>
			/// obj must be an EntryID; any other type makes the cast throw InvalidCastException.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;
				return (EntryID)obj == this;
			}

			/// <summary>
			/// Equal byte arrays XOR to the same value, so the hash agrees with ==.
			/// </summary>
			public override int GetHashCode()
			{
				return hashcode;
			}

			#endregion
		}

		/// <summary>
		/// Fields are read once, at construction; the string format and message class slots are not
		/// read.
		/// </summary>
		internal class NEWMAIL_NOTIFICATION_E
		{
			#region data
			public EntryID
			entryID,
			parentID;
			public EMessageFlags flags;
			#endregion
			#region constructors
			/// <summary>
			/// Layout in int units: entry ID pair at 0, parent ID pair at 2, string format flags at
			/// 4, message class at 5, message flags at 6. With 4-byte ints that is bytes 0, 8 and 24.
			/// </summary>
			public NEWMAIL_NOTIFICATION_E(uint ptrNoticationBody)
			{
				int intSize = Marshal.SizeOf(typeof(int));
				//entryId
				entryID = new EntryID((IntPtr)ptrNoticationBody);
				//parentId
				parentID = new EntryID((IntPtr)ptrNoticationBody + (intSize * 2));
				//flags
				flags = (EMessageFlags)Marshal.ReadInt32((IntPtr)ptrNoticationBody, intSize * 6);
			}
			#endregion
		}

		/// <summary>
		/// Uses the same offsets as NEWMAIL_NOTIFICATION_E. The EntryID only reads the bytes, which
		/// are then wrapped in ItemIds.
		/// </summary>
		internal class NEWMAIL_NOTIFICATION_I
		{
			#region data
			public ItemId
			itemID,
			parentID;
			public EMessageFlags flags;
			#endregion
			#region constructors
			public NEWMAIL_NOTIFICATION_I(uint ptrNoticationBody)
			{
				int intSize = Marshal.SizeOf(typeof(int));
				//entryId
				itemID = new ItemId((new EntryID((IntPtr)ptrNoticationBody)).AsByteArray);
				//parentId
				parentID = new ItemId((new EntryID((IntPtr)ptrNoticationBody + (intSize * 2))).AsByteArray);
				//flags
				flags = (EMessageFlags)Marshal.ReadInt32((IntPtr)ptrNoticationBody, intSize * 6);
			}
			#endregion
		}

		internal class OBJECT_NOTIFICATION_E
		{
			#region data
			public EntryID
			entryID,
			parentID,
			oldID,
			oldParentID;
			public ObjectType objType;
			#endregion
			#region constructors
			/// <summary>
			/// In int units, the entry ID pair is at 0, the object type at 2, and the other ID
			/// pairs at 3, 5 and 7. With 4-byte ints these are bytes 0, 8, 12, 20 and 28.
			/// </summary>
			public OBJECT_NOTIFICATION_E(uint ptrNoticationBody)
			{
				int intSize = Marshal.SizeOf(typeof(int));
				//entryId
				entryID = new EntryID((IntPtr)ptrNoticationBody);
				objType = (ObjectType)Marshal.ReadInt32((IntPtr)ptrNoticationBody, intSize * 2);
				//parentId
				parentID = new EntryID((IntPtr)(ptrNoticationBody + (intSize * 3)));
				//oldid
				oldID = new EntryID((IntPtr)(ptrNoticationBody + (intSize * 5)));
				//oldParentId
				oldParentID = new EntryID((IntPtr)(ptrNoticationBody + (intSize * 7)));
			}
			#endregion
		}

		internal class OBJECT_NOTIFICATION_I
		{
			#region data
			public ItemId
			itemID,
			parentID,
			oldID,
			oldParentID;
			public ObjectType objType;
			#endregion
			#region constructors
			public OBJECT_NOTIFICATION_I(IntPtr ptrNoticationBody)
			{
				// Offsets here are counted in pointer sizes, not int sizes. With 4-byte pointers
				// they equal those of OBJECT_NOTIFICATION_E; with 8-byte pointers they become 0,
				// 16, 24, 40 and 56.
				int ptrSize = IntPtr.Size;
				//entryId
				itemID = new ItemId((new EntryID(ptrNoticationBody)).AsByteArray);
				objType = (ObjectType)Marshal.ReadInt32(ptrNoticationBody, ptrSize * 2);
				//parentId
				parentID = new ItemId((new EntryID(ptrNoticationBody + (ptrSize * 3))).AsByteArray);
				//oldid
				oldID = new ItemId((new EntryID(ptrNoticationBody + (ptrSize * 5))).AsByteArray);
				//oldParentId
				oldParentID = new ItemId((new EntryID(ptrNoticationBody + (ptrSize * 7))).AsByteArray);
			}
			#endregion

		}
		#endregion

		/// <summary>
		/// Each value is a single bit, so one flags word can hold several, tested with a bitwise
		/// AND.
		/// </summary>
		public enum EMessageFlags : uint
		{
			MSGFLAG_READ = 0x1,
			MSGFLAG_UNMODIFIED = 0x2,
			MSGFLAG_SUBMIT = 0x4,
			MSGFLAG_UNSENT = 0x8,
			MSGFLAG_HASATTACH = 0x10,
			MSGFLAG_FROMME = 0x20,
			MSGFLAG_ASSOCIATED = 0x40,
			MSGFLAG_RESEND = 0x80,
			MSGFLAG_RN_PENDING = 0x100,
			MSGFLAG_NRN_PENDING = 0x200
		};
		#endregion
	}
}
