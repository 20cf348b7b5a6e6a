/*
 * Keeps per-category message counts for the app's own folders, and maps the SMS account's system
 * folders to folder types and display names. AppMessFolders holds five counters: Increament raises
 * one of them by message type, AddCounts sums two sets and Maxs merges two sets field by field.
 * AppMessFoldersLDate also records the latest date seen for each message type. SysMessFolders
 * caches the account's folder ids in static fields, so Init must run before FolderType or
 * FolderTypeStr compare ids against them.
 */
using System;
using BetterSMS.Options;
using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS
{
	public class AppMessFolders
	{
		public int receivedCount;
		public int sentItemsCount;
		public int unsentCount;
		public int draftsCount;
		public int newCount;

		public AppMessFolders()
		{
			SetZero();
		}

		public void SetZero()
		{
			receivedCount = 0;
			sentItemsCount = 0;
			unsentCount = 0;
			draftsCount = 0;
			newCount = 0;
		}

		/// <summary>
		/// The total adds newCount separately from receivedCount, because a NEW_RECEIVED message
		/// raises only newCount and is never counted in receivedCount.
		/// </summary>
		public int AllCount
		{
			get
			{
				return receivedCount + sentItemsCount + unsentCount + draftsCount + newCount;
			}
		}
	
		public void AddCounts(AppMessFolders f)
		{
			receivedCount += f.receivedCount;
			sentItemsCount += f.sentItemsCount;
			unsentCount += f.unsentCount;
			draftsCount += f.draftsCount;
			newCount += f.newCount;
		}

		/// <summary>
		/// Takes the larger value field by field rather than copying: with receivedCount 3 and
		/// f.receivedCount 5 the result is 5, while a lower value in f leaves the field unchanged.
		/// </summary>
		public void Maxs(AppMessFolders f)
		{
			if (receivedCount < f.receivedCount)
				receivedCount = f.receivedCount;
			if (sentItemsCount < f.sentItemsCount)
				sentItemsCount = f.sentItemsCount;
			if (unsentCount < f.unsentCount)
				unsentCount = f.unsentCount;
			if (draftsCount < f.draftsCount)
				draftsCount = f.draftsCount;
			if (newCount < f.newCount)
				newCount = f.newCount;
		}

		/// <summary>
		/// Any AppMessType not listed in the switch leaves every counter unchanged.
		/// </summary>
		public virtual void Increament(AppMessType amt)
		{
			switch(amt)
			{
				case AppMessType.RECEIVED: receivedCount++;	break;
				case AppMessType.NEW_RECEIVED: newCount++; break;
				case AppMessType.SENT: sentItemsCount++; break;
				case AppMessType.UNSENT: unsentCount++; break;
				case AppMessType.DRAFTS: draftsCount++; break;
			}
		}
	}

	public class SysMessFolders
	{
		public static ItemId inboxId;
		public static ItemId sentItemsId;
		public static ItemId outboxId;
		public static ItemId draftsId;
		public static ItemId deletedId;

		public static void Init(SmsAccount smsAccount)
		{
			inboxId = smsAccount.Inbox.ItemId;
			sentItemsId = smsAccount.SentItems.ItemId;
			outboxId = smsAccount.Outbox.ItemId;
			draftsId = smsAccount.Drafts.ItemId;
			deletedId = smsAccount.DeletedItems.ItemId;
		}

		/// <summary>
		/// The checks run in order and the first matching id wins; an id that matches none of the
		/// five cached folders gives UNDEFINED.
		/// </summary>
		public static SysMessFolderType FolderType(ItemId itemId)
		{
			if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, inboxId))
			{
				return SysMessFolderType.INBOX;
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, sentItemsId))
			{
				return SysMessFolderType.SENT;
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, outboxId))
			{
				return SysMessFolderType.OUTBOX;
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, draftsId))
			{
				return SysMessFolderType.DRAFTS;
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, deletedId))
			{
				return SysMessFolderType.DELETED;
			}
			else
			{
				return SysMessFolderType.UNDEFINED;
			}
		}

		/// <summary>
		/// Matches ids in the same order as FolderType but returns the display label, and an
		/// unmatched id gives an empty string.
		/// </summary>
		public static string FolderTypeStr(ItemId itemId)
		{
			if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, inboxId))
			{
				return "Inbox";
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, sentItemsId))
			{
				return "Sent items";
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, outboxId))
			{
				return "Outbox";
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, draftsId))
			{
				return "Drafts";
			}
			else if (MapiHelper.Mapi.IsEqualMAPIUID(itemId, deletedId))
			{
				return "Deleted items";
			}
			else
			{
				return "";
			}
		}

		public static string FolderTypeStr(SysMessFolderType smft)
		{
			switch(smft)
			{
				case SysMessFolderType.DELETED: return "Deleted items";
				case SysMessFolderType.DRAFTS: return "Drafts";
				case SysMessFolderType.INBOX: return "Inbox";
				case SysMessFolderType.OUTBOX: return "Outbox";
				case SysMessFolderType.SENT: return "Sent items";
				default: return "";
			}
		}
	}

	public class AppMessFoldersLDate: AppMessFolders
	{
		/// <summary>
		/// Holds one slot per message type, indexed by the enum's numeric value; each slot starts
		/// at DateTime.MinValue, so any later date replaces it.
		/// </summary>
		private DateTime[] lastOneDateTime =  new DateTime[]{DateTime.MinValue, 
															DateTime.MinValue,
															DateTime.MinValue,
															DateTime.MinValue,
															DateTime.MinValue,
															DateTime.MinValue};

		public DateTime GetLastOneDateTime(AppMessType amt)
		{
			return (lastOneDateTime[(int) (byte) amt]);
		}

		/// <summary>
		/// This is an overload, not an override. The stored date only moves forward, so recording
		/// 10:00 and then 09:00 keeps 10:00, while the count rises by one either way. The
		/// one-argument Increament counts without touching the date.
		/// </summary>
		public void Increament(AppMessType amt, DateTime dt)
		{
			if (lastOneDateTime[(int) (byte) amt] < dt)
				lastOneDateTime[(int) (byte) amt] = dt;
			base.Increament (amt);
		}
	}
}
