/*
 * Builds a per-contact view of the device's SMS messages and call log, then keeps it current from
 * MAPI store notifications. LoadFromSystem clears the list, feeds every message of the four SMS
 * folders through InsertSMS, merges newer calls with AddCallDetails, recounts folder maxima and
 * sorts. InsertSMS resolves each phone number to a MyContact through PrepareMyContactForMOC,
 * creating contacts as needed. Once NotifiactionON is called, OnNotifySMS routes each store event
 * to a handler that locates the message with Find, inserts, removes or updates it, recounts,
 * re-sorts and raises the static events. The static lastUpdatedCall marks which calls are already
 * merged and is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using InTheHand.WindowsMobile.Telephony;
using InTheHand.WindowsMobile.PocketOutlook;
using Win32;
using Mapi = MapiHelper.Mapi;

namespace BetterSMS
{
    // List of contacts with messages
    public class MyContactCollection : List<MyContact>
    {
        /// <summary>
        /// Handle returned by MessStoreAdvise; IntPtr.Zero means no notification sink is
        /// registered, which NotifiactionON and NotifiactionOFF check so each acts only once.
        /// </summary>
        IntPtr smsMessStoreConnection;
        /// <summary>
        /// Per-folder maxima over all contacts, rebuilt from zero by UpdateAppMessFoldersMaxs after
        /// every load or change.
        /// </summary>
        AppMessFolders appMessFoldersMaxs;
        List<MessageOrCall> listTemp;
        /// <summary>
        /// One-entry cache for the Find overload that also opens the message: the last message
        /// found and the contacts holding it. RemoveMOC clears it so a removed message is not
        /// served from it.
        /// </summary>
        MessageOrCall mocCache;
        List<MyContact> mcListCache;
        /// <summary>
        /// Number-to-contact map that exists only during LoadMessagesFromSystem; outside the bulk
        /// load it is null and PrepareMyContactForMOC skips it.
        /// </summary>
        Dictionary<string, MyContact> quickMatching;
        /// <summary>
        /// Start time of the newest call already merged. DateTime.MinValue means calls are not
        /// loaded yet. Being static, it is shared by all instances.
        /// </summary>
        static DateTime lastUpdatedCall;
        // ---- events ---- //
        public static event MOCRemovedHandler MOCRemoved = null;
        public static event MOCInsertedHandler MOCInserted = null;
        public static event MOCUpdatedHandler MOCUpdated = null;
        /// <summary>
        /// Raised only for a newly created unread message in the inbox.
        /// </summary>
        public static event MOCInsertedHandler NewSMSRecieved = null;
        public static event EventHandler SortUpdated = null;

        /// <summary>
        /// Holding the delegate in a field keeps it reachable for as long as the instance is, while
        /// native code keeps the function pointer made from it.
        /// </summary>
        public MyContactCollection()
        {
            smsMessStoreConnection = IntPtr.Zero;
            // Create SMS messages folders max values
            appMessFoldersMaxs = new AppMessFolders();
            // Create temp list
            listTemp = new List<MessageOrCall>();
            // Delegate for MAPI notification
            notifyProcSMS = new NotifyProc(OnNotifySMS);

        }
        /// <summary>
        /// The three sort helpers sort in place with the comparer that matches one SortContactsType
        /// value.
        /// </summary>
        static void SortByMostCount(List<MyContact> list)
        {
            CompareContactNewAndMostCount compContactByMostCount = new CompareContactNewAndMostCount();
            list.Sort(compContactByMostCount);
        }
        static void SortByAlpha(List<MyContact> list)
        {
            CompareContactNewAndAlpha compContactByAlpha = new CompareContactNewAndAlpha();
            list.Sort(compContactByAlpha);
        }
        static void SortByNewest(List<MyContact> list)
        {
            CompareContactNewest compContactByNewest = new CompareContactNewest();
            list.Sort(compContactByNewest);
        }

        // Counts all messages in folders
        void UpdateAppMessFoldersMaxs()
        {
            // Zeroing first makes the maxima reflect only the contacts now in the list; each
            // contact's folders are then folded in.
            AppMessFoldersMaxs.SetZero();
            foreach (MyContact mc in this)
                AppMessFoldersMaxs.Maxs(mc.folders);
        }
        // Getter
        public AppMessFolders AppMessFoldersMaxs
        {
            get { return appMessFoldersMaxs; }
        }
        /// <summary>
        /// Order matters: lastUpdatedCall is reset before messages load, so ReplenishCallDetails
        /// does nothing for contacts created during the load and AddCallDetails then merges all
        /// calls in one pass. Folder maxima and sorting come last because they depend on everything
        /// loaded.
        /// </summary>
        public void LoadFromSystem(ProgressBar progBar, Label progLabel)
        {
            this.Clear();
            lastUpdatedCall = DateTime.MinValue;
            LoadMessagesFromSystem(progBar, progLabel);
            progLabel.Text = "calls initializing";
            AddCallDetails();
            ProgressBarHelper.Final();
            ProgressBarHelper.Dispose();
            UpdateAppMessFoldersMaxs();
            this.SortMyContacts();
        }
        // Loade all messages from the folder and add it to the collection
        void LoadSMSsFromFolder(SmsMessageFolder smsFolder, SysMessFolderType sysMessFolderType)
        {
            int nMess = 0;
            MessageOrCall moc;
            List<MyContact> mcList;
            // The folder is locked for the whole pass.
            lock (smsFolder)
                for (nMess = 0; nMess < smsFolder.Count; nMess++)
                {
                    // A message that fails to read or insert is skipped, but the progress bar
                    // still advances; only OutOfMemoryException escapes, as a new exception.
                    try
                    {
                        SmsMessage sms = smsFolder[nMess];
                        InsertSMS(sms, sysMessFolderType, out moc, out mcList, false, false);
                    }
                    catch (OutOfMemoryException)
                    {
                        throw new OutOfMemoryException();
                    }
                    catch
                    { }
                    ProgressBarHelper.Inc();
                }
        }
        /// <summary>
        /// The progress bar is sized from the call log count plus the four folder counts.
        /// </summary>
        void LoadMessagesFromSystem(ProgressBar progBar, Label progLabel)
        {

            // calc total number of UFs (SMS) to init progBar
            int totalMessages = 0;
            CallHistory callHistory = new CallHistory();
            totalMessages += callHistory.Count;
            SmsAccount acc = Program.outlook.SmsAccount;
            totalMessages += acc.Inbox.Count + acc.Outbox.Count +
                               acc.SentItems.Count + acc.Drafts.Count;
            ProgressBarHelper.Init(progBar, totalMessages);

            // speed test
            Int32 microTime = Environment.TickCount;

            // The cache lets repeated numbers in a bulk load skip the Outlook contact search. It
            // is cleared and set to null afterwards, so notification-driven inserts always take
            // the full matching path.
            quickMatching = new Dictionary<string, MyContact> ();
            progLabel.Text = "SMS initializing";
            LoadSMSsFromFolder(acc.Inbox, SysMessFolderType.INBOX);
            LoadSMSsFromFolder(acc.SentItems, SysMessFolderType.SENT);
            LoadSMSsFromFolder(acc.Outbox, SysMessFolderType.OUTBOX);
            LoadSMSsFromFolder(acc.Drafts, SysMessFolderType.DRAFTS);
            quickMatching.Clear();
            quickMatching = null;

            microTime = Environment.TickCount - microTime;
        }

        // Generate MyContact using normalized phone number
        void PrepareMyContactForMOC(string normalNumber, out MyContact mc)
        {
            // mc stays null for an empty number, which makes InsertSMS skip that recipient or
            // sender.
            mc = null;
            // do not match empty numbers
            if (normalNumber.Length == 0)
                return;

            // match with cache
            if ((quickMatching != null) && (quickMatching.TryGetValue(normalNumber, out mc)))
                return;

            // try to match PimContact
            Contact cItem;
            // Lookup order: cache, then an Outlook contact matched on the number without a leading
            // plus while ignoring country code, then an existing unknown contact, then a new
            // contact.
            cItem = Program.outlook.FindMatchingContact(PhoneNumber.TrimLeadingPlus(normalNumber), FindMatchingContactFlags.IgnoreCountryCode | FindMatchingContactFlags.SearchPhone);
            if (cItem == null)
            {
                // match with unknowns
                mc = FindInUknown(normalNumber);
                if (mc == null)
                {
                    // An unknown contact is named by the number itself; AddCallDetails and
                    // ReplenishCallDetails rely on this when they compare call keys with mc.Name.
                    mc = new MyContact(normalNumber, normalNumber, null);
                    mc.AddReplyBar();
                    Add(mc);
                    // Back-fills calls merged before this contact existed; during the initial load
                    // this returns at once.
                    ReplenishCallDetails(mc);
                }
            }
            else
                // match with PimContact
            {
                mc = FindMyContact(cItem.ItemId);
                if (mc == null)
                {
                    // A new contact linked to Outlook takes the contact's FileAs as its name and
                    // is found later by ItemId.
                    mc = new MyContact(cItem.FileAs, normalNumber, cItem);
                    mc.AddReplyBar();
                    Add(mc);
                    ReplenishCallDetails(mc);
                }
            }
            // add to cache
            if (quickMatching != null)
                quickMatching.Add(normalNumber, mc);
        }

        // Add message to the collection
        // mcList is out suitable MyContract list
        public bool InsertSMS(SmsMessage sms, SysMessFolderType messFolderType, out MessageOrCall moc, out List<MyContact> mcList, bool setOutValues, bool checkForCopies)
        {
            // Returns true when the message went into at least one contact. For one recipient or
            // an incoming message, mcList is filled only when setOutValues is set; for several
            // recipients it is always built and also stored on moc.McList. checkForCopies is
            // passed through to MyContact.Insert.
            mcList = null;
            MyContact mc;
            bool succ = false;

            // Create new moc
            moc = new MessageOrCall(sms, messFolderType);

            // if moc is outgoing
            if (moc.IsOutgoing)
            {
                // if one recipient
                if (sms.To.Count == 1)
                {
                    // An empty result from Normalize means the address is not numeric, so the raw
                    // address is used as the key instead.
                    string normalNumber = PhoneNumber.Normalize(sms.To[0].Address);
                    if (normalNumber == "")
                    {
                        // for alphanumeric senders (such as My Location for instance) do not normalize
                        normalNumber = sms.To[0].Address;
                    }
                    PrepareMyContactForMOC(normalNumber, out mc);
                    if (mc != null)
                    {
                        if (setOutValues)
                        {
                            // set mcList
                            mcList = new List<MyContact>();
                            mcList.Add(mc);
                        }
                        // insert message
                        mc.Insert(moc, checkForCopies);
                        succ = true;
                        // increment application folder
                        mc.folders.Increament(moc.AppMessFolderType);
                        // find the newest mess for the sort by date
                        if (moc.DateAndTime > mc.lastMessage)
                            mc.lastMessage = moc.DateAndTime;
                    }
                }
                else // more than one recipient
                {
                    mcList = new List<MyContact>();
                    // insert for all recipients
                    foreach (Recipient rec in sms.To)
                    {
                        // Same raw-address fallback as the single-recipient branch, applied to
                        // each recipient.
                        string normalNumber = PhoneNumber.Normalize(rec.Address);
                        if (normalNumber == "")
                            PrepareMyContactForMOC(rec.Address, out mc);
                        else
                            PrepareMyContactForMOC(normalNumber, out mc);
                        if (mc != null)
                            // if mc not already in the mcList
                            if (!mcList.Contains(mc))
                            {
                                mcList.Add(mc);
                                // insert message
                                mc.Insert(moc, checkForCopies);
                                succ = true;
                                // increment application folder
                                mc.folders.Increament(moc.AppMessFolderType);
                                // find the newest mess for the sort by date
                                if (moc.DateAndTime > mc.lastMessage)
                                    mc.lastMessage = moc.DateAndTime;
                            }
                    }
                    moc.McList = mcList;
                }
            }
            else // if moc is incoming
            {
                // Incoming senders go through NormalizeT with no raw-address fallback. A null From
                // gives an empty key, so no contact is found and the method returns false.
                string normalNumber = sms.From == null ? "" : PhoneNumber.NormalizeT(sms.From.Address);
                PrepareMyContactForMOC(normalNumber, out mc);
                if (mc != null)
                {
                    // add to moc list
                    mc.Insert(moc, checkForCopies);
                    if (setOutValues)
                    {
                        // set mcList
                        mcList = new List<MyContact>();
                        mcList.Add(mc);
                    }
                    succ = true;
                    // increment application folder
                    mc.folders.Increament(moc.AppMessFolderType);
                    // find the newest mess for the sort by date
                    if (moc.DateAndTime > mc.lastMessage)
                        mc.lastMessage = moc.DateAndTime;
                }
            }
            return succ;
        }
        /// <summary>
        /// The message is removed from every contact holding it, and each contact's folder counts
        /// are recounted. The Find cache is then dropped so the removed message cannot be returned
        /// from it.
        /// </summary>
        void RemoveMOC(MessageOrCall moc, List<MyContact> mcList)
        {
            foreach (MyContact mc in mcList)
            {
                mc.Remove(moc);
                mc.RecountAppMessFolders();
            }
            ClearFindCache();
        }
        /// <summary>
        /// The message is updated in place, then each owning contact recounts its folder counts
        /// from its current messages.
        /// </summary>
        void UpdateSMS(MessageOrCall moc, SmsMessage sms, List<MyContact> mcList)
        {
            moc.Update(sms);
            foreach (MyContact mc in mcList)
                mc.RecountAppMessFolders();
        }
        /// <summary>
        /// The call history is walked from newest to oldest, so the loop stops at the first call no
        /// newer than lastUpdatedCall. Example: with lastUpdatedCall at 10:00 and calls at 10:30,
        /// 10:15 and 09:50, the first two are handled, the loop breaks at 09:50, and
        /// lastUpdatedCall becomes 10:30. Returns true only if a newer call was seen.
        /// </summary>
        public bool AddCallDetails()
        {
            CallHistory callHistory = new CallHistory();
            string endNumber;

            DateTime maxCallTime = lastUpdatedCall;

            // reverse direction
            // for each call data
            foreach (CallDetails call in callHistory)
            {
                if (call.StartTime <= lastUpdatedCall)
                    break;
                // maxCallTime advances even for calls that match no contact, so those calls are
                // not visited again; contacts created later get them through ReplenishCallDetails.
                if (call.StartTime > maxCallTime)
                    maxCallTime = call.StartTime;
                switch (call.CallerIDType)
                {
                    case CallerIDType.Available:
                        // With caller ID available the call's Name is used as the key and compared
                        // against contact names; a call the log holds no name for is keyed by its
                        // number, as an unknown number's entry is named.
                        endNumber = call.Name ?? PhoneNumber.TrimLeadingPlus(PhoneNumber.Normalize(call.Number));
                        break;
                    // With caller ID unavailable, a call is keyed only by its number; a call
                    // without a number is skipped.
                    case CallerIDType.Unavailable:
                        if (call.Number == null)
                            continue;
                        endNumber = PhoneNumber.TrimLeadingPlus(PhoneNumber.Normalize(call.Number));
                        break;
                    // Other caller ID types are skipped without advancing the progress bar.
                    default:
                        continue;
                }
                // for each myContact
                foreach (MyContact mc in this)
                {
                    // if necessary myContact
                    if (endNumber == PhoneNumber.TrimLeadingPlus(mc.Name))
                    {
                        // insert moc to the myContact
                        mc.Insert(new MessageOrCall(call), false);
                        break;
                    }
                }
                ProgressBarHelper.Inc();
            }

            // if some calls added
            if (maxCallTime != lastUpdatedCall)
            {
                lastUpdatedCall = maxCallTime;
                return true;
            }
            else
                return false;

        }
        /// <summary>
        /// Gives a newly created contact the calls AddCallDetails has already passed. It scans the
        /// whole history with no early break, keys each call the same way, and inserts those at or
        /// before lastUpdatedCall whose key matches the contact's name. Newer calls are left for
        /// the next AddCallDetails.
        /// </summary>
        void ReplenishCallDetails(MyContact myContact)
        {
            // if not initialized
            if (lastUpdatedCall == DateTime.MinValue)
                return;

            CallHistory callHistory = new CallHistory();
            string number;

            // for each call before lastUpdatedCall
            foreach (CallDetails call in callHistory)
                if (call.StartTime <= lastUpdatedCall)
                {
                    switch (call.CallerIDType)
                    {
                        case CallerIDType.Available:
                            number = call.Name ?? PhoneNumber.TrimLeadingPlus(PhoneNumber.Normalize(call.Number));
                            break;
                        case CallerIDType.Unavailable:
                            if (call.Number == null)
                                continue;
                            number = PhoneNumber.TrimLeadingPlus(PhoneNumber.Normalize(call.Number));
                            break;
                        default:
                            continue;
                    }
                    if (number == PhoneNumber.TrimLeadingPlus(myContact.Name))
                        myContact.Insert(new MessageOrCall(call), false);
                }
        }
        /// <summary>
        /// The collection is sorted, then SortUpdated is raised so listeners can redraw in the new
        /// order.
        /// </summary>
        public void SortMyContacts()
        {
            SortMyContacts(this);
            if (SortUpdated != null)
                SortUpdated(this, EventArgs.Empty);
        }
        public static void SortMyContacts(List<MyContact> list)
        {
            // The option is read through an int cast; a value that matches no case leaves the list
            // in its current order.
            switch ((SortContactsType)(int)GlobalOptions.contactsSortOrder)
            {
                case SortContactsType.BY_MOST_COUNT:
                    SortByMostCount(list);
                    break;
                case SortContactsType.BY_ALPHA:
                    SortByAlpha(list);
                    break;
                case SortContactsType.BY_NEWEST:
                    SortByNewest(list);
                    break;
            }
        }
        // trying to find uknown
        public MyContact FindInUknown(string searchNumber)
        {
            // Only contacts with no Outlook link are considered; the first whose default number
            // matches the search number by AreMatched is returned.
            foreach (MyContact mcii in this)
                if (mcii.contactItemId == null)
                    if (PhoneNumber.AreMatched(mcii.DefaultPhoneNumber, searchNumber))
                        return mcii;
            return null;
        }
        // Find item by itemId
        public MyContact FindMyContact(ItemId itemId)
        {
            // Only Outlook-linked contacts are compared, by ItemId equality; the first match is
            // returned.
            foreach (MyContact mcii in this)
                if (mcii.contactItemId != null)
                    if (itemId == mcii.contactItemId)
                        return mcii;
            return null;
        }

        // Find item by itemId
        public void Find(ItemId itemId, out SmsMessage sms, out MessageOrCall moc, out List<MyContact> mcList)
        {
            // sms is null when the message cannot be opened by this id; callers treat that as
            // nothing to do.
            try
            {
                sms = new SmsMessage(itemId);
            }
            catch
            {
                sms = null;
            }

            // On a cache hit, the cached contact list is returned without scanning.
            if ((mocCache != null) && (Mapi.IsEqualMAPIUID(itemId, mocCache.ItemID)))
            {
                mcList = mcListCache;
                moc = mocCache;
            }
            else
                // messes are almost unique, messages are not unique
                Find(itemId, out moc, out mcList);

            // The cache is replaced only when a message was found, so a miss leaves the previous
            // entry in place.
            if (moc != null)
            {
                mocCache = moc; 
                mcListCache = mcList;
            }

        }

        void ClearFindCache()
        {
            mocCache = null;
            mcListCache = null;
        }

        // Find mess by itemId
        // for messages
        public void Find(ItemId itemId, out MessageOrCall moc, out List<MyContact> mcList)
        {
            // for one contact there is high probability, that item will be at the end of list
            bool success = false;

            mcList = null;
            moc = null;
            MessageOrCall mocTemp;
            foreach (MyContact mcii in this)
            {
                success = mcii.MocList.Find(itemId, out mocTemp);
                if (success)
                {
                    if (moc == null)
                    {
                        moc = mocTemp;
                        mcList = new List<MyContact>();
                    }
                    mcList.Add(mcii);
                }
            }
        }


        // MAPI Notifications
        // Delegat
        private delegate void NotifyProc(IntPtr ptr);
        NotifyProc notifyProcSMS;

        public void NotifiactionON()
        {
            if (smsMessStoreConnection == IntPtr.Zero)
            {
                // Registers the delegate's function pointer for create, delete, modify, copy, move
                // and new-mail events on the store passed as "SMS".
                smsMessStoreConnection = Mapi.MessStore.MessStoreAdvise(System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(notifyProcSMS), (uint)(Mapi.EEventMask.fnevObjectCreated | Mapi.EEventMask.fnevObjectDeleted | Mapi.EEventMask.fnevObjectModified | Mapi.EEventMask.fnevObjectCopied | Mapi.EEventMask.fnevObjectMoved | Mapi.EEventMask.fnevNewMail), "SMS");

            }
        }
        public void NotifiactionOFF()
        {
            if (smsMessStoreConnection != IntPtr.Zero)
            {
                // After unadvising, the handle is reset so NotifiactionON can register again.
                Mapi.MessStore.MessStoreUnadvise(smsMessStoreConnection);
                smsMessStoreConnection = IntPtr.Zero;
            }
        }
        void NotificationTrace(string str, Mapi.OBJECT_NOTIFICATION_I obj)
        {
            str += " " + obj.itemID.ToString() +
                " old=" + SysMessFolders.FolderTypeStr(obj.oldID) +
                " p=" + SysMessFolders.FolderTypeStr(obj.parentID) +
                " oldP=" + SysMessFolders.FolderTypeStr(obj.oldParentID) +
                " obj.objType=" + obj.objType;

            return;
        }
        void ProcessNotifiaction(Mapi.EEventMask mask, Mapi.NEWMAIL_NOTIFICATION_I newmail)
        {
            return;
        }
        // MAPI notification for SMS
        private void OnNotifySMS(IntPtr ptrNotication)
        {
            // The first 32-bit value of the notification is the event mask; the event-specific
            // body is read starting 8 bytes in.
            Mapi.EEventMask mask = (Mapi.EEventMask)System.Runtime.InteropServices.Marshal.ReadInt32(ptrNotication, 0);
            IntPtr ptrBody = ptrNotication + 8;
            switch (mask)
            {
                case Mapi.EEventMask.fnevObjectCopied:
                    fnevObjectCopiedSMS(new Mapi.OBJECT_NOTIFICATION_I(ptrBody));
                    break;
                case Mapi.EEventMask.fnevObjectCreated:
                    fnevObjectCreatedSMS(new Mapi.OBJECT_NOTIFICATION_I(ptrBody));
                    break;
                case Mapi.EEventMask.fnevObjectDeleted:
                    fnevObjectDeletedSMS(new Mapi.OBJECT_NOTIFICATION_I(ptrBody));
                    break;
                case Mapi.EEventMask.fnevObjectModified:
                    fnevObjectModifiedSMS(new Mapi.OBJECT_NOTIFICATION_I(ptrBody));
                    break;
                case Mapi.EEventMask.fnevObjectMoved:
                    fnevObjectMovedSMS(new Mapi.OBJECT_NOTIFICATION_I(ptrBody));
                    break;
                // New-mail events and the listed mask value are ignored; any unlisted mask also
                // falls through with no action.
                case Mapi.EEventMask.fnevNewMail:
                case (Mapi.EEventMask)0x00000003:
                    break;
            }
        }

        /// <summary>
        /// A copy creates a new message in the destination folder. It is inserted only when that
        /// folder is one of the four tracked SMS folders, with checkForCopies set. Any message
        /// found by Find is replaced by the newly inserted one.
        /// </summary>
        void fnevObjectCopiedSMS(Mapi.OBJECT_NOTIFICATION_I obj)
        {
            NotificationTrace("fnevObjectCopied SMS", obj);
            if (obj.objType != Mapi.ObjectType.MAPI_MESSAGE)
                return;

            SmsMessage sms;
            MessageOrCall moc;
            List<MyContact> mcList;
            Find(obj.itemID, out sms, out moc, out mcList);
            if (sms == null)
                return;

            SysMessFolderType messFolderType = SysMessFolders.FolderType(obj.parentID);
            switch (messFolderType)
            {
                case SysMessFolderType.INBOX:
                case SysMessFolderType.SENT:
                case SysMessFolderType.OUTBOX:
                case SysMessFolderType.DRAFTS:
                    if (InsertSMS(sms, messFolderType, out moc, out mcList, true, true))
                    {
                        UpdateAppMessFoldersMaxs();
                        this.SortMyContacts();
                        if (MOCInserted != null)
                            MOCInserted(moc, mcList);
                    }
                    break;
            }
        }

        /// <summary>
        /// A move is handled as a remove from the old contacts, with MOCRemoved raised, and then a
        /// reinsert under the new folder type. If the new folder is not one of the four tracked
        /// folders, the message only leaves the view. Maxima and sorting are redone once if either
        /// step happened.
        /// </summary>
        void fnevObjectMovedSMS(Mapi.OBJECT_NOTIFICATION_I obj)
        {
            NotificationTrace("fnevObjectMoved SMS", obj);
            if (obj.objType != Mapi.ObjectType.MAPI_MESSAGE)
                return;

            SmsMessage sms;
            MessageOrCall moc;
            bool removed = false;
            bool inserted = false;
            List<MyContact> mcList;
            Find(obj.itemID, out sms, out moc, out mcList);
            if (sms == null)
                return;

            SysMessFolderType messFolderType = SysMessFolders.FolderType(obj.parentID);
            if (moc != null)
            {
                RemoveMOC(moc, mcList);
                if (MOCRemoved != null)
                    MOCRemoved(mcList);
                removed = true;
            }

            switch (messFolderType)
            {
                case SysMessFolderType.INBOX:
                case SysMessFolderType.SENT:
                case SysMessFolderType.OUTBOX:
                case SysMessFolderType.DRAFTS:
                    inserted = InsertSMS(sms, messFolderType, out moc, out mcList, true, true);
                    if (inserted)
                        if (MOCInserted != null)
                            MOCInserted(moc, mcList);
                    break;
            }
            if ((inserted) || (removed))
            {
                UpdateAppMessFoldersMaxs();
                this.SortMyContacts();
            }
        }

        /// <summary>
        /// A new message is opened directly by id without searching, since it cannot be in the
        /// collection yet.
        /// </summary>
        void fnevObjectCreatedSMS(Mapi.OBJECT_NOTIFICATION_I obj)
        {
            NotificationTrace("fnevObjectCreated SMS", obj);
            if (obj.objType != Mapi.ObjectType.MAPI_MESSAGE)
                return;

            SmsMessage sms;
            try
            {
                sms = new SmsMessage(obj.itemID);
            }
            catch
            {
                sms = null;
            }
            if (sms == null)
                return;

            MessageOrCall moc;
            List<MyContact> mcList;
            SysMessFolderType messFolderType = SysMessFolders.FolderType(obj.parentID);
            switch (messFolderType)
            {
                case SysMessFolderType.INBOX:
                case SysMessFolderType.SENT:
                case SysMessFolderType.OUTBOX:
                case SysMessFolderType.DRAFTS:
                    if (InsertSMS(sms, messFolderType, out moc, out mcList, true, true))
                    {
                        UpdateAppMessFoldersMaxs();
                        this.SortMyContacts();
                        if (MOCInserted != null)
                            MOCInserted(moc, mcList);
                        // Only unread messages created in the inbox raise NewSMSRecieved, after
                        // MOCInserted.
                        if ((messFolderType == SysMessFolderType.INBOX) && (sms.Read == false))
                            if (NewSMSRecieved != null)
                                NewSMSRecieved(moc, mcList);
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the Find overload that does not open the message. Removal, recount and re-sort all
        /// finish before MOCRemoved is raised, so listeners see the updated state.
        /// </summary>
        void fnevObjectDeletedSMS(Mapi.OBJECT_NOTIFICATION_I obj)
        {
            NotificationTrace("fnevObjectDeleted SMS", obj);
            if (obj.objType != Mapi.ObjectType.MAPI_MESSAGE)
                return;

            MessageOrCall moc;
            List<MyContact> mcList;
            Find(obj.itemID, out moc, out mcList);
            if (moc == null)
                return;

            RemoveMOC(moc, mcList);
            UpdateAppMessFoldersMaxs();
            this.SortMyContacts();
            if (MOCRemoved != null)
                MOCRemoved(mcList);

        }

        /// <summary>
        /// A known message is updated in place and MOCUpdated is raised. An unknown message in one
        /// of the four tracked folders is inserted as new, and MOCInserted is raised.
        /// </summary>
        void fnevObjectModifiedSMS(Mapi.OBJECT_NOTIFICATION_I obj)
        {
            NotificationTrace("fnevObjectModified SMS", obj);
            if (obj.objType != Mapi.ObjectType.MAPI_MESSAGE)
                return;

            SmsMessage sms;
            MessageOrCall moc;
            List<MyContact> mcList;
            Find(obj.itemID, out sms, out moc, out mcList);
            if (sms == null)
                return;

            if (moc != null)
            {
                UpdateSMS(moc, sms, mcList);
                UpdateAppMessFoldersMaxs();
                this.SortMyContacts();
                if (MOCUpdated != null)
                    MOCUpdated(moc, mcList);
            }
            else
            {
                SysMessFolderType messFolderType = SysMessFolders.FolderType(obj.parentID);
                switch (messFolderType)
                {
                    case SysMessFolderType.INBOX:
                    case SysMessFolderType.SENT:
                    case SysMessFolderType.OUTBOX:
                    case SysMessFolderType.DRAFTS:
                        if (InsertSMS(sms, messFolderType, out moc, out mcList, true, true))
                        {
                            UpdateAppMessFoldersMaxs();
                            this.SortMyContacts();
                            if (MOCInserted != null)
                                MOCInserted(moc, mcList);
                        }
                        break;
                }
            }
        }
    }
}
