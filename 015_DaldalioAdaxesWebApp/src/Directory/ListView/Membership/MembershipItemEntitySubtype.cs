/*
 * Extends a directory object subtype with a membership type, so equality and hashing treat two
 * subtypes as equal only when both the base parts and the membership types match.
 */
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Directory;
using System;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
	public class MembershipItemEntitySubtype : DirectoryObjectEntitySubtype
	{
		private readonly MembershipType membershipType;

		public MembershipItemEntitySubtype(DirectoryObjectTypeCode objectTypeCode, string objectType, MembershipType membershipType)
			: base(objectTypeCode, objectType)
		{
			this.membershipType = membershipType;
		}


		public override int GetHashCode()
		{
			// Multiplying the base hash by 397 before the XOR lets the membership type change the
			// result, and keeps the hash consistent with Equals.
			var hashCode = base.GetHashCode() * 397 ^ membershipType.GetHashCode();

			return hashCode;
		}

		protected override bool Equals(DirectoryObjectEntitySubtype other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			if (!base.Equals(other))
			{
				return false;
			}

			var typed = (MembershipItemEntitySubtype)other;
			return membershipType == typed.membershipType;
		}


		public MembershipType MembershipType
		{
			get { return membershipType; }
		}
	}
}
