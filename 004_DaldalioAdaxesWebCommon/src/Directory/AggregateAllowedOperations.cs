/*
 * A mutable holder for permission results: nine boolean flags, plus an array of extended-right
 * GUIDs and an array of Exchange operation values, each exposed through a plain get/set property.
 * The class has no logic, no validation and no equality members. The flags start as false and the
 * arrays start as null until a caller assigns them.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class AggregateAllowedOperations
	{
		private bool canAnyObjectBeMoved;
		private bool canAnyObjectBeRenamed;
		private bool canAnyObjectBeCreated;
		private bool canAnyObjectBeDeleted;
		private bool canAnyObjectBeModified;
		private bool canAnyDeletedObjectBeRestored;
		private bool canUserAccountControlBeModified;
		private bool canMemberBeModified;
		private bool canUnlockAccount;
		/// <summary>
		/// Null until assigned. The setter stores the caller's array reference and the getter hands
		/// it back, so changes to its elements are seen by every holder of that reference.
		/// </summary>
		private Guid[] grantedExtendedRights;
		/// <summary>
		/// Same reference-sharing behaviour as grantedExtendedRights. A null value and an empty
		/// array are both possible and are not told apart here.
		/// </summary>
		private ADM_EXCHANGEOPS_ENUM[] exchangeAllowedOperations;

		public bool CanAnyObjectBeMoved
		{
			get { return this.canAnyObjectBeMoved; }
			set { this.canAnyObjectBeMoved = value; }
		}

		public bool CanAnyObjectBeRenamed
		{
			get { return this.canAnyObjectBeRenamed; }
			set { this.canAnyObjectBeRenamed = value; }
		}

		public bool CanAnyObjectBeCreated
		{
			get { return this.canAnyObjectBeCreated; }
			set { this.canAnyObjectBeCreated = value; }
		}

		public bool CanAnyObjectBeDeleted
		{
			get { return this.canAnyObjectBeDeleted; }
			set { this.canAnyObjectBeDeleted = value; }
		}

		public bool CanAnyObjectBeModified
		{
			get { return this.canAnyObjectBeModified; }
			set { this.canAnyObjectBeModified = value; }
		}

		public bool CanAnyDeletedObjectBeRestored
		{
			get { return this.canAnyDeletedObjectBeRestored; }
			set { this.canAnyDeletedObjectBeRestored = value; }
		}

		public bool CanUserAccountControlBeModified
		{
			get { return this.canUserAccountControlBeModified; }
			set { this.canUserAccountControlBeModified = value; }
		}

		public bool CanMemberBeModified
		{
			get { return this.canMemberBeModified; }
			set { this.canMemberBeModified = value; }
		}

		public bool CanUnlockAccount
		{
			get { return this.canUnlockAccount; }
			set { this.canUnlockAccount = value; }
		}

		public Guid[] GrantedExtendedRights
		{
			get { return this.grantedExtendedRights; }
			set { this.grantedExtendedRights = value; }
		}

		public ADM_EXCHANGEOPS_ENUM[] ExchangeAllowedOperations
		{
			get { return this.exchangeAllowedOperations; }
			set { this.exchangeAllowedOperations = value; }
		}
	}
}
