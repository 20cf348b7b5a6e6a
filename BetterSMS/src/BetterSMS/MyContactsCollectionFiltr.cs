/*
 * Exposes a List of MyContact as a filtered view of a MyContactCollection in one of three modes.
 * In mode none it is a plain copy. In mode onSymbol it holds contacts sorted between an alphabet
 * marker and the next one. In mode onKeyMatching it holds contacts whose names match the key
 * sequence kept in a KeyMatch. SetFilterOn switches mode and rebuilds the list, and the static
 * SortUpdated event reruns the current mode after each re-sort of the source. Filtered results are
 * re-sorted with MyContactCollection.SortMyContacts.
 */
using System;
using System.Collections.Generic;
using BetterSMS.MainScreen;
using System.Windows.Forms;

namespace BetterSMS
{
    public class MyContactsCollectionFiltr : List<MyContact>
    {
        public AppMessFolders AppMessFoldersMaxs
        {
            get
            {
                return this.items.AppMessFoldersMaxs;
            }
        }
        public enum FilterType
        {
            onSymbol, onKeyMatching, none
        }
        private FilterType filterType;

        /// <summary>
        /// Source collection; this list is cleared and refilled from it on every update.
        /// </summary>
        MyContactCollection items;
        
        /// <summary>
        /// '*' means no symbol is chosen, and both IsAnyFilterSet and UpdateOnSymbol treat it as
        /// unfiltered.
        /// </summary>
        char filterOnSymbol = '*';
        MainScreen.KeyMatch keyMatch = new KeyMatch();

        public MyContactsCollectionFiltr(MyContactCollection myContacts)
        {
            items = myContacts;
            // Subscribes to a static event, so every re-sort of contacts reruns this instance's
            // filter.
            MyContactCollection.SortUpdated += new EventHandler(MyContactCollection_SortUpdated);
        }

        public void SetFilterOn(FilterType filterType, object value)
        {
            switch (filterType)
            {
                case FilterType.onSymbol:
                    this.filterType = filterType;
                    // Clears typed keys so a later switch to key matching starts empty.
                    keyMatch.ResetMatching();
										// value must be a boxed char here; any other type throws
										// on the cast.
										filterOnSymbol = (char) value;
                    UpdateOnSymbol();
                    break;

                case FilterType.onKeyMatching:
                    // Leaving symbol mode restores '*' and the full copy, so the Count check below
                    // sees all contacts.
                    if (this.filterType == FilterType.onSymbol)
                    {
                        ResetFilter();
	                }
                    
                    this.filterType = filterType;

                    if ((Keys)value == Keys.Back || (Keys)value == Keys.Escape)
                    {
                        // Back and Escape both drop one key, and the list is rebuilt only when
                        // MatchingBackOne returns true.
                        if (keyMatch.MatchingBackOne())
                            UpdateOnMatching();
                    }
                    else if (this.Count > 0)
                    {

                        // New keys are taken only while the list is non-empty, so once nothing
                        // matches, further keys are ignored until one is removed.
                        keyMatch.MatchingAddKeyValue((int)value);
                        UpdateOnMatching();
                    }

                    break;

                case FilterType.none:
                    this.filterType = filterType;
                    ResetFilter();
                    break;
            }
        }


        public void ResetFilter()
        {
            filterOnSymbol = '*';
            keyMatch.ResetMatching();
 
            // UpdateJustCopy also sets filterType to none, so any fallback to a plain copy turns
            // the mode off.
            UpdateJustCopy();
        }

        public bool IsAnyFilterSet
        {
            get
            {
                switch (filterType)
                {
                    case FilterType.none:
                        return false;

                    case FilterType.onKeyMatching:
                        // In matching mode the filter counts as set only while keyMatch reports a
                        // set matching.
                        return keyMatch.IsMatchingSet;

                    case FilterType.onSymbol:
                        return filterOnSymbol != '*';

                    default:
                        return false;
                }
            }
        }
        
        public bool IsMatchingSet
        {
            get
            {
                return (filterType == FilterType.onKeyMatching && keyMatch.IsMatchingSet);
            }
        }
        
        public string FilterKeysStr
        {
            get
            {
                return keyMatch.KeyValuesStr;
            }
        }

        public FilterType CurrentFilterType
        {
            get { return filterType; }
        }

        public char CurrentSymbolOn
        {
            get { return filterOnSymbol; }
        }

        void MyContactCollection_SortUpdated(object sender, EventArgs ea)
        {
            switch (filterType)
            {
                case FilterType.onSymbol:
                    UpdateOnSymbol();
                    break;

                case FilterType.onKeyMatching:
                    UpdateOnMatching();
                    break;
                
                default:
                    UpdateJustCopy();
                    break;

            }
        }

        /// <summary>
        /// Removing the last typed key, for example, leads here through UpdateOnMatching and leaves
        /// the mode at none.
        /// </summary>
        private void UpdateJustCopy()
        {
            this.Clear();
            this.AddRange(items);
            filterType = FilterType.none;
        }

        private void UpdateOnMatching()
        {
            if (!keyMatch.IsMatchingSet)
            {
                UpdateJustCopy();
                return;
            }

            this.Clear();
            
            bool[] matchVector;
            for (int i = 0; i < items.Count; i++)
            {
                // Each matching contact is added and has its match vector stored on it.
                if (keyMatch.KeySetMatches(items[i].Name, out matchVector))
                {
                    this.Add(items[i]);
                    items[i].matchVector = matchVector;
                }
            }

            MyContactCollection.SortMyContacts(this);
        }

        private void UpdateOnSymbol()
        {
            // Sorting by incoming time, '*' and ' ' all fall back to the unfiltered copy and reset
            // the mode to none.
            if (GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByIncomingTime 
            || filterOnSymbol == '*' || filterOnSymbol == ' ')
            {
                UpdateJustCopy();
                return;
            }

            this.Clear();
            List<ArrSortHelper> sortLst = new List<ArrSortHelper>();
            
            // Alphabet markers from index 1 on carry srcIdx -1, which the scans below use to tell
            // them apart from contacts.
            for (int j = 1; j < AlphaBarSelector.ALPHABET.Length; j++)
            {
                sortLst.Add(new ArrSortHelper(AlphaBarSelector.ALPHABET[j], -1));
            }

            for (int j = 0; j < items.Count; j++)
            {
                // Contacts with new messages get a leading space on their sort key.
                if (items[j].folders.newCount > 0)
                    sortLst.Add(new ArrSortHelper(" " + items[j].Name, j));
                else
                    sortLst.Add(new ArrSortHelper(items[j].Name, j));
            }

            sortLst.Sort(ArrSortHelper.Compare);
            
            string expected;

            // '#' is looked up as the marker "!".
            if (filterOnSymbol == '#')
                expected = "!";
            else
                expected = filterOnSymbol.ToString();

            int searchIdx = 0;

            // Leading entries that compare below "!" are included whatever symbol is chosen.
            while (searchIdx < sortLst.Count && sortLst[searchIdx].name.CompareTo("!") < 0)
            {
				this.Add(items[sortLst[searchIdx].srcIdx]);
				searchIdx++;
            }

            // Skips to the marker equal to expected; if none matches, searchIdx reaches Count and
            // the last loop adds nothing.
            while (searchIdx < sortLst.Count)
            {
                if (sortLst[searchIdx].name == expected)
                    break;

                searchIdx++;
            }

            searchIdx++;

            // Takes contacts after the marker up to the next marker or the end; with markers B and
            // C, choosing B keeps the contacts sorted between them.
            while (searchIdx < sortLst.Count && sortLst[searchIdx].srcIdx != -1)
            {
                Add(items[sortLst[searchIdx].srcIdx]);
                searchIdx++;
            }

            
            
            // Puts the picked contacts back in the collection's own sort order instead of the
            // helper order used above.
            MyContactCollection.SortMyContacts(this);
        }

        
    }
}
