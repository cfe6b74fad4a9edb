/*
 * Numbers the search preferences and exposes them to COM. Values 0 to 18 follow the order of
 * ADSI's ADS_SEARCHPREF_ENUM, so each member lines up with the standard preference;
 * ADM_SEARCHPREF_VIRTUAL_ROOT at 19 lies beyond that range.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum ADM_SEARCHPREF_ENUM
    {
        ADM_SEARCHPREF_ASYNCHRONOUS = 0,
        ADM_SEARCHPREF_DEREF_ALIASES = 1,
        ADM_SEARCHPREF_SIZE_LIMIT = 2,
        ADM_SEARCHPREF_TIME_LIMIT = 3,
        ADM_SEARCHPREF_ATTRIBTYPES_ONLY = 4,
        ADM_SEARCHPREF_SEARCH_SCOPE = 5,
        ADM_SEARCHPREF_TIMEOUT = 6,
        ADM_SEARCHPREF_PAGESIZE = 7,
        ADM_SEARCHPREF_PAGED_TIME_LIMIT = 8,
        ADM_SEARCHPREF_CHASE_REFERRALS = 9,
        ADM_SEARCHPREF_SORT_ON = 10,
        ADM_SEARCHPREF_CACHE_RESULTS = 11,
        ADM_SEARCHPREF_DIRSYNC = 12,
        ADM_SEARCHPREF_TOMBSTONE = 13,
        ADM_SEARCHPREF_VLV = 14,
        ADM_SEARCHPREF_ATTRIBUTE_QUERY = 15,
        ADM_SEARCHPREF_SECURITY_MASK = 16,
        ADM_SEARCHPREF_DIRSYNC_FLAG = 17,
        ADM_SEARCHPREF_EXTENDED_DN = 18,
        /// <summary>
        /// Explicit values keep every number fixed across COM, so new members must take fresh
        /// numbers rather than renumber existing ones.
        /// </summary>
        ADM_SEARCHPREF_VIRTUAL_ROOT = 19
     }
}
