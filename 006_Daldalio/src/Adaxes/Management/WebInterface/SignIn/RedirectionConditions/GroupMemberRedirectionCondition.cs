/*
 * Decides whether the signed-in user is, or is not, a member of one referenced group, optionally
 * counting only direct membership, as a sign-in redirection condition. The group reference is kept
 * as a serialized string in XML or set from a DTO, and is queued for resolution after loading.
 * IsConditionMet takes the group's GUID from the reference, loads the user's parent groups and
 * checks whether that GUID is among them. With no group GUID or no user, the result is true only
 * for IsNot.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
	public class GroupMemberRedirectionCondition : RedirectionConditionBase
	{
		private ADM_ISOPERATOR_ENUM isOperator;

		private AdmObjectReference group;

		/// <summary>
		/// When true, only groups the user belongs to directly count; when false, nested membership
		/// through other groups also counts.
		/// </summary>
		private bool checkDirectMembersOnly;

		[XmlIgnore]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
			set { isOperator = value; }
		}

		[XmlAttribute("checkDirectMembersOnly")]
		public bool CheckDirectMembersOnly
		{
			get { return checkDirectMembersOnly; }
			set { checkDirectMembersOnly = value; }
		}

		[XmlIgnore]
		public IAdmObjectReference Group
		{
			get { return group; }
			set
			{
				if (value == null)
				{
					group = null;
					return;
				}

				group = AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		[XmlAttribute("isOperator")]
		public int IsOperatorInternal
		{
			get { return (int)isOperator; }
			set { isOperator = (ADM_ISOPERATOR_ENUM)value; }
		}

		/// <summary>
		/// An empty string stands for no group on both read and write, so a null reference
		/// round-trips through XML.
		/// </summary>
		[XmlElement("groupReference", Namespace = "http://daldalio.com/adaxes")]
		public string GroupReferenceInternal
		{
			get
			{
				if (group == null)
					return string.Empty;

				return group.Serialize();
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					group = null;
					return;
				}

				group = new AdmObjectReference(value);
			}
		}

		/// <summary>
		/// Returns null when no group is set, which IsConditionMet treats like a user outside the
		/// group.
		/// </summary>
		private Guid? GetGroupGuid()
		{
			if (group == null)
				return null;

			return AdmObjectReference.ExtractObjectGuid(group);
		}

		public override RedirectionConditionType ConditionType
		{
			get { return RedirectionConditionType.GroupMember; }
		}

		internal override RedirectionConditionDtoBase ToDto()
		{
			return new GroupMemberRedirectionConditionDto
			{
				Id = Id,
				Operator = IsOperator,
				DirectMembersOnly = CheckDirectMembersOnly,
				Group = Group?.ToDto(),
			};
		}

		internal override void FromDto(RedirectionConditionDtoBase dto)
		{
			// The cast throws InvalidCastException when the DTO is of another condition type.
			var source = (GroupMemberRedirectionConditionDto)dto;

			IsOperator = source.Operator;
			CheckDirectMembersOnly = source.DirectMembersOnly;
			var groupObjRef = new AdmObjectReference();
			((IAdmObjectReference)groupObjRef).FromDto(source.Group);
			Group = groupObjRef;
		}

		internal override bool IsConditionMet(AccessToken accessToken)
		{
			if (accessToken == null)
				throw new ArgumentNullException(nameof(accessToken));

			Guid? groupGuid = GetGroupGuid();
			// No group GUID means membership cannot be shown, so only IsNot passes.
			if (!groupGuid.HasValue)
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

			IAdmObject userObj = accessToken.GetUser() as IAdmObject;
			if (userObj == null)
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

			AdmObjectWithParentGroups userObjWithGroups = new AdmObjectWithParentGroups(userObj, true);

			bool isMember;
			if (checkDirectMembersOnly)
			{
				isMember = userObjWithGroups.IsDirectParentGroup(groupGuid.Value);
			}
			else
			{
				isMember = userObjWithGroups.IsParentGroup(groupGuid.Value);
			}

			// An operator value other than Is or IsNot returns false whether or not the user is a
			// member.
			if (isMember)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
			}
			else
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
		}

		/// <summary>
		/// Runs the base step first, then queues the group reference for resolution by the context.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			base.AfterDeserialization(context);

			if (group != null)
				context.AddAdmObjectReferencesToResolve(group);
		}
	}
}
