/*
 * Keeps report records in insertion order and answers which other records belong to the same user.
 * A user can be matched by ObjectId or by OnPremiseObjectId. A GUID-to-index map is built lazily
 * on the first lookup and thrown away by every Add, Clear or RemoveAt, so stored indices never
 * point at shifted records. Only the record list is serialized, as an array; the map is rebuilt on
 * demand after deserialization.
 */
namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security;

    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.Utils;

    [Serializable]
    public sealed class AdmPasswordSelfServiceReportRecordCollection :
        IAdmPasswordSelfServiceReportRecordCollection2, ISerializable
    {
        /// <summary>
        /// Key shared by GetObjectData and the deserialization constructor; both must use the same
        /// value.
        /// </summary>
        private const string recordsKey = "Records";

        /// <summary>
        /// Maps each non-empty ObjectId, and the OnPremiseObjectId of such records, to the indices
        /// of records carrying it. Null means not yet built or stale. It is not serialized, so a
        /// deserialized collection rebuilds it on its first lookup.
        /// </summary>
        [NonSerialized]
        private Dictionary<Guid, List<int>> userGuid2IndexMap;

        private List<AdmPasswordSelfServiceReportRecord> innerList =
            new List<AdmPasswordSelfServiceReportRecord>();

        public AdmPasswordSelfServiceReportRecordCollection() { }

        /// <summary>
        /// Restores records from the array written by GetObjectData; the index map stays null until
        /// the first lookup.
        /// </summary>
        private AdmPasswordSelfServiceReportRecordCollection(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            AdmPasswordSelfServiceReportRecord[] recordArray =
                (AdmPasswordSelfServiceReportRecord[])info.GetValue(
                    recordsKey, typeof(AdmPasswordSelfServiceReportRecord[]));

            innerList.AddRange(recordArray);
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return innerList.GetEnumerator();
        }

        #endregion

        #region IAdmPasswordSelfServiceReportRecordCollection Members

        public int Count
        {
            get { return this.innerList.Count; }
        }

        public IAdmPasswordSelfServiceReportRecord GetRecord(int indexArg)
        {
            return innerList[indexArg];
        }

        /// <summary>
        /// Returns a new collection holding every other record that shares the given record's
        /// ObjectId or OnPremiseObjectId. The argument must be an
        /// AdmPasswordSelfServiceReportRecord, because it is cast directly.
        /// </summary>
        public IAdmPasswordSelfServiceReportRecordCollection GetSameUserRecords(
            IAdmPasswordSelfServiceReportRecord record)
        {
            ExceptionHelper.ThrowIfNull(record, "record");
            AdmPasswordSelfServiceReportRecordCollection result =
                new AdmPasswordSelfServiceReportRecordCollection();
            AdmPasswordSelfServiceReportRecord reportRecord = (AdmPasswordSelfServiceReportRecord)record;

            // A record without an object GUID is never indexed, so it matches nobody and an empty
            // collection is returned.
            if (reportRecord.UserInfo.ObjectId == Guid.Empty)
            {
                return result;
            }

            // The set drops duplicates reached through both keys. Example: A has ObjectId X and
            // OnPremiseObjectId Y, and B has ObjectId Y. The map is X to [A] and Y to [A, B];
            // looking up A collects {A, B}, and the result is {B}.
            HashSet<AdmPasswordSelfServiceReportRecord> indicesOfSameUserRecors =
                new HashSet<AdmPasswordSelfServiceReportRecord>();
            AddUserRecords(reportRecord.UserInfo.ObjectId, indicesOfSameUserRecors);
            if (reportRecord.UserInfo.OnPremiseObjectId.HasValue)
            {
                AddUserRecords(reportRecord.UserInfo.OnPremiseObjectId.Value, indicesOfSameUserRecors);
            }

            foreach (AdmPasswordSelfServiceReportRecord sameUserRecord in indicesOfSameUserRecors)
            {
                // Compares references, so only the exact instance passed in is left out.
                if ((object)sameUserRecord != (object)record)
                {
                    result.Add(sameUserRecord);
                }
            }

            return result;
        }

        #endregion

        #region ISerializable Members

        [SecurityCritical]
        public void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Records go out as a plain array; the index map is not written.
            AdmPasswordSelfServiceReportRecord[] recordArray = innerList.ToArray();
            info.AddValue(recordsKey, recordArray);
        }

        #endregion

        /// <summary>
        /// Typed positional access, unlike GetRecord, which returns the interface type.
        /// </summary>
        public AdmPasswordSelfServiceReportRecord this[int index]
        {
            get { return innerList[index]; }
        }

        public void Add(AdmPasswordSelfServiceReportRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            innerList.Add(record);
            // Any change to the list invalidates the map, because its stored indices would no
            // longer match list positions.
            this.userGuid2IndexMap = null;
        }

        public void Clear()
        {
            innerList.Clear();
            // Clearing the list also drops the map, since every index in it is now out of range.
            this.userGuid2IndexMap = null;
        }

        public void RemoveAt(int index)
        {
            innerList.RemoveAt(index);
            // Removal shifts later indices down by one, so the map must be rebuilt.
            this.userGuid2IndexMap = null;
        }

        /// <summary>
        /// Rebuilds the map on the first call after a change. It then adds every record indexed
        /// under userId to the container; an unknown id adds nothing.
        /// </summary>
        private void AddUserRecords(Guid userId, HashSet<AdmPasswordSelfServiceReportRecord> container)
        {
            if (this.userGuid2IndexMap == null)
            {
                this.userGuid2IndexMap = new Dictionary<Guid, List<int>>();
                for (int index = 0; index < innerList.Count; index++)
                {
                    AdmPasswordSelfServiceReportRecord record = innerList[index];
                    // Records with an empty ObjectId are skipped entirely, so their
                    // OnPremiseObjectId is not indexed either.
                    if (record.UserInfo.ObjectId != Guid.Empty)
                    {
                        AddRecordIndexToMap(this.userGuid2IndexMap, record.UserInfo.ObjectId, index);
                        if (record.UserInfo.OnPremiseObjectId.HasValue)
                        {
                            AddRecordIndexToMap(this.userGuid2IndexMap, record.UserInfo.OnPremiseObjectId.Value,
                                index);
                        }
                    }
                }
            }

            List<int> userIndexes;
            if (!this.userGuid2IndexMap.TryGetValue(userId, out userIndexes))
            {
                return;
            }
            foreach (int userIndex in userIndexes)
            {
                container.Add(innerList[userIndex]);
            }
        }

        /// <summary>
        /// Appends the index to the list for userId, creating the list the first time that GUID is
        /// seen. One index may appear under two keys.
        /// </summary>
        private static void AddRecordIndexToMap(Dictionary<Guid, List<int>> map, Guid userId, int index)
        {
            List<int> recordsIndexes;
            if (!map.TryGetValue(userId, out recordsIndexes))
            {
                recordsIndexes = new List<int>();
                map.Add(userId, recordsIndexes);
            }
            recordsIndexes.Add(index);
        }
    }
}
