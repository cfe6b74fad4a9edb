/*
 * Condition that checks whether the user who issued a command is or is not a member of a given
 * group, optionally counting only direct membership. GroupMembershipConditionBase performs the
 * membership test and supplies the group name. This class provides the trustee, wrapped as an
 * AdmObjectWithParentGroups, and builds the description text. The operator wording reflects both
 * the operator and the direct-only flag.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	[
	ComVisible(true),
	Guid("13433885-7B11-4723-A732-E83F304C3E7C"),
	DirectorySerializable()
	]
	public class TrusteeMembershipCondition : GroupMembershipConditionBase, IAdmTrusteeMembershipCondition2
	{
		public TrusteeMembershipCondition(): base()
		{}
		public TrusteeMembershipCondition (ClientContext clientContext, bool pipelined):
			base (clientContext, pipelined)
		{
		}

		public TrusteeMembershipCondition(
			IADsGroup group,
			ADM_ISOPERATOR_ENUM isOperator,
			bool checkDirectMembersOnly,
			ClientContext clientContext,
			bool pipelined):
				base(group, isOperator, checkDirectMembersOnly, clientContext, pipelined)
		{
		}

		// IAdmCondition
		public override string WhatIsChecked
		{
			get {return Resources.ConditionNameTemplates.TrusteeMembershipConditionWhatIsChecked;}
		}

		public void PingIAdmTrusteeMembershipCondition2()
		{
		}

		// GroupMembershipConditionBase
		protected override string GetDescriptionImpl(string objectName, string groupName, bool forXml)
		{
			string opName = GetOperatorName(forXml);

			// Without a group name, a separate template is used that has only the operator
			// placeholder.
			if (string.IsNullOrEmpty(groupName))
			{
				return string.Format(CultureInfo.CurrentCulture,
					Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionNoGroupTemplate,
					opName);
			}

			// The template receives the operator wording first and the group name second;
			// objectName does not appear in the text.
			return string.Format(CultureInfo.CurrentCulture,
				Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionTemplate,
				opName, groupName);
		}

		// GroupMembershipConditionBase
		internal override AdmObjectWithParentGroups GetObjectToCheckMembership(ICommand command)
		{
			if (command == null)
			{
				return null;
			}
			// The trustee comes from the access token's user info; a null user gives a null result
			// instead of an exception.
			IAdmObject trusteeObj = command.ClientContext.AccessToken.UserInfo.GetUser();
			if (trusteeObj == null)
			{
				return null;
			}
			return new AdmObjectWithParentGroups(trusteeObj, true);
		}

		// override for Equals
		public override bool Equals(object obj)
		{
			// Only another TrusteeMembershipCondition can be equal, even when another subclass has
			// the same group, operator and flag.
			if(!(obj is TrusteeMembershipCondition))
			{
				return false;
			}

			return base.Equals(obj);
		}

		// override for Equals
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private string GetOperatorName(bool forXml)
		{
			string opName;
			// Four wordings cover Is or Is-not combined with direct or any membership. For
			// example, Is-not with CheckDirectMembersOnly set gives the is-not-direct-member text.
			if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
			{ //Required is check
				opName = CheckDirectMembersOnly 
					? Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsDirectMember 
					: Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsMember;
			}
			else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
			{ //Required is not check
				opName = CheckDirectMembersOnly 
					? Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsNotDirectMember 
					: Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsNotMember;
			}
			else
			{ //Unknown. Fallback
				// An operator value outside Is and Is-not gets a generic wording instead of an
				// exception.
				opName = Resources.ConditionNameTemplates.TrusteeMembershipConditionDescriptionUnknownOperator;
			}
			// The text is XML-encoded only for XML descriptions; the plain path returns the
			// resource string unchanged.
			opName = forXml ? FormattedMessageUtils.XmlEncode(opName, null) : opName;
			return opName;
		}
	}
}
