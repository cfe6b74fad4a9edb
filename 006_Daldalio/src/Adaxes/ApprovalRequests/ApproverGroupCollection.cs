/*
 * Holds approver groups as a list of object GUIDs rather than bound objects, and binds each group
 * on demand through AdmObjectBinder with the client context and pipelined flag given at
 * construction. Add and Remove reduce a group to its GUID, and Add skips GUIDs already present.
 * GetObject, GetObjectGuid and the enumerator turn stored GUIDs back into byte arrays or bound
 * groups. Two IsApprover overloads test membership: the public one against an object's MemberOf
 * tokens, the internal one through AdmObjectWithParentGroups.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.ApprovalRequests
{
    [ComVisible(true)]
    [Guid("CFBB118C-2FA8-4e89-A70A-B6B1CD2C6F03")]
    public sealed class ApproverGroupCollection : AdmMarshalByRefObject, IAdmApproverGroups, System.Collections.IEnumerable, IEnumerable<IADsGroup>
    {
        /// <summary>
        /// Passed to every bind, so returned groups follow the caller's pipelined mode.
        /// </summary>
        private bool pipelined = false;
        private ClientContext clientContext = null;

        /// <summary>
        /// Created on first use by ObjectGuidList; reading it only through that property keeps it
        /// from being null.
        /// </summary>
        private List<Guid> groupGuids;



        public ApproverGroupCollection(ClientContext clientContext, bool pipelined)
        {
            this.clientContext = clientContext;
            this.pipelined = pipelined;
        }



        public int Count
        {
            get
            {
                return ObjectGuidList.Count;
            }
        }

        public void Add(IAdmGroup groupArg)
        {
            if (groupArg == null)
                throw new ArgumentNullException("groupArg");


            // Takes the non-pipelined view before reading ObjectGuid, so the stored key is the
            // object GUID whatever wrapper the caller passed.
            IAdmGroup group = groupArg.GetPipelined(false);
            Guid guidGroup = (group as IAdmObject).ObjectInfo.ObjectGuid;

            AddByGuid(guidGroup);
        }

        public void Clear()
        {
            ObjectGuidList.Clear();
        }

        public void Remove(IAdmGroup groupArg)
        {
            if (groupArg == null)
                throw new ArgumentNullException("groupArg");


            IAdmGroup group = groupArg.GetPipelined(false);
            // Removes the first equal GUID; a group that is not in the list is ignored by
            // List.Remove.
            ObjectGuidList.Remove((group as IAdmObject).ObjectInfo.ObjectGuid);
        }

        public IAdmGroup GetObject(Int32 index)
        {
            return (IAdmGroup)AdmObjectBinder.BindToObject(
                new Guid((byte[])GetObjectGuid(index)), clientContext, pipelined);
        }

        public object GetObjectGuid(Int32 index)
        {
            // Any index outside 0 to Count-1, including every index on an empty list, raises a COM
            // exception with a fixed HRESULT instead of ArgumentOutOfRangeException.
            if (index < 0 || index >= ObjectGuidList.Count)
                throw new ComExceptionBuilder(-2147463160, null).CreateException();


            // Returned as a byte array, the form GetObject turns back into a Guid.
            return ObjectGuidList[index].ToByteArray();
        }

        public Boolean IsApprover(IAdmTop obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");


            var _groupGuids = ObjectGuidList;
            if (_groupGuids == null || _groupGuids.Count == 0)
            {
                return false;
            }
            // Reads MemberOf from the non-pipelined object; a COM error while reading it is
            // treated as not an approver rather than thrown.
            IAdmTop objPip = obj.GetPipelined(false);
            object[] tokens = null;
            try
            {
                tokens = (object[])objPip.MemberOf;
            }
            catch (COMException e)
            {
                _ = e.ErrorCode;
                return false;
            }
            // Each token is a GUID byte array; the nested loops return true on the first token
            // equal to any stored group, so the cost is groups times tokens.
            foreach (Guid guidGroup in _groupGuids)
            {
                foreach (object objGuidToken in tokens)
                {
                    if (new Guid((byte[])objGuidToken) == guidGroup)
                        return true;
                }
            }
            return false;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public System.Collections.Generic.IEnumerator<IADsGroup> GetEnumerator()
        {
            foreach (Guid objGuid in ObjectGuidList)
            {
                IADsGroup group;
                try
                {
                    // A COM error with one specific code skips this GUID, so enumeration goes on
                    // past groups that cannot be bound; any other error ends it.
                    group = (IADsGroup)AdmObjectBinder.BindToObject(objGuid, clientContext, pipelined);
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != ComHresult.FromWin32(8240))
                    {
                        throw;
                    }
                    continue;
                }
                yield return group;
            }
        }



        private List<Guid> ObjectGuidList
        {
            get
            {
                if (groupGuids == null)
                    groupGuids = new List<Guid>();

                return groupGuids;
            }
        }

        internal Guid[] ObjectGuids
        {
            get
            {
                return ObjectGuidList.ToArray();
            }
            set
            {
                // Replaces the list with the given GUIDs in their order; unlike Add, no duplicate
                // check is made here.
                ObjectGuidList.Clear();
                foreach (Guid guid in value)
                    ObjectGuidList.Add(guid);
            }
        }


        /// <summary>
        /// Membership is decided by AdmObjectWithParentGroups.IsParentGroup; returns true on the
        /// first stored group it accepts, and false for an empty list.
        /// </summary>
        internal Boolean IsApprover(AdmObjectWithParentGroups obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");


            var _groupGuids = ObjectGuidList;
            if (_groupGuids == null || _groupGuids.Count == 0)
            {
                return false;
            }
            foreach (Guid guidGroup in _groupGuids)
            {
                if (obj.IsParentGroup(guidGroup))
                    return true;
            }
            return false;
        }



        internal Boolean HasGroup(Guid guid)
        {
            foreach (Guid guidCurrent in ObjectGuidList)
            {
                if (guidCurrent == guid)
                    return true;
            }
            return false;
        }

        internal void AddByGuid(Guid guid)
        {
            // The linear search in HasGroup keeps each GUID at most once when added this way.
            if (!HasGroup(guid))
                ObjectGuidList.Add(guid);
        }
    }
}
