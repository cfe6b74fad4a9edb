/*
 * Holds approvers in a COM-visible list. Code in the same assembly fills it through the internal
 * Add, while outside callers only read it through Count, indexed GetObject and enumeration. The
 * backing list is created lazily on first access by any of these members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.ApprovalRequests
{
	[ComVisible( true )]
	[Guid( "AD9E00EF-9683-47ff-BBBD-67EA499A18C5" )]
	public sealed class ApproverCollection : AdmMarshalByRefObject, IAdmApprovers, IEnumerable<IAdmTop>
    {
        private List<IAdmTop> approvers;

        public ApproverCollection() : base()
        {
        }

        #region public interfaces

        public int Count
        {
            get { return Approvers.Count; }
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1; anything else raises a COM exception with a fixed
        /// HRESULT instead of ArgumentOutOfRangeException.
        /// </summary>
        public IAdmTop GetObject( int index )
        {
            if ( index < 0 || index >= Approvers.Count ) 
                throw new ComExceptionBuilder( unchecked((int)0x80005008L), null ).CreateException();

            return Approvers[ index ];
        }
        #endregion

        #region IEnumerable members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Approvers.GetEnumerator();
        }

        public IEnumerator<IAdmTop> GetEnumerator()
        {
            return Approvers.GetEnumerator();
        }

        #endregion

        #region private members

        /// <summary>
        /// Lazy creation lets an unused collection report Count 0 and enumerate nothing instead of
        /// failing.
        /// </summary>
        private List<IAdmTop> Approvers
        {
            get
            {
                if ( approvers == null )
                {
                    approvers = new List<IAdmTop>();
                }

                return approvers;
            }
        }

        #endregion

        #region internal members

        /// <summary>
        /// Null approvers are rejected; duplicates are accepted.
        /// </summary>
        internal void Add( IAdmTop approver )
        {
            if ( approver == null )
                throw new ArgumentNullException( "approver" );

            Approvers.Add( approver );
        }

        #endregion
    }
}
