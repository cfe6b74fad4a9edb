using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Interop;
using Strings = Daldalio.Adaxes.Resources.Strings;
using ConditionNameTemplates = Daldalio.Adaxes.Resources.ConditionNameTemplates;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// Defines a condition based on object membership in group
	/// </summary>
	[DirectorySerializable]
	public abstract class GroupMembershipConditionBase : ConditionBase, IValueReferenceHolder
	{
		#region Public constructors

		/// <summary>
		/// Creates new instance of the <see cref="GroupMembershipConditionBase"/>
		/// </summary>
		protected GroupMembershipConditionBase()
		{
		}

		protected GroupMembershipConditionBase(
			ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		/// <summary>
		/// Creates new instance of the <see cref="GroupMembershipConditionBase"/>
		/// </summary>
		/// <param name="group">Reference to group object</param>
		/// <param name="isOperator">Condition type</param>
		/// <param name="checkDirectMembersOnly">If true then
		/// only direct membership is checked</param>
		/// <param name="clientContext"></param>
		/// <param name="pipelined"></param>
		protected GroupMembershipConditionBase(
			IADsGroup group, ADM_ISOPERATOR_ENUM isOperator,
			bool checkDirectMembersOnly,
			ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			IsOperator = isOperator;
			Group = group;
			this.checkDirectMembersOnly = checkDirectMembersOnly;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets a string that describes the object type of a condition
		/// </summary>
		/// <value>A string which describes the distributed object target type</value>
		public override string WhatIsChecked
		{
			get
			{
				return ConditionNameTemplates.GroupMembershipConditionWhatIsChecked;
			}
		}

		#endregion

		#region IADmCondition Members

		/// <summary>
		/// Evaluates the condition based on the parameters of the command.
		/// </summary>
		/// <param name="command">User information</param>
		/// <returns>Result of condition check</returns>
		public override bool Test(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			if (command.TargetObject == null)
			{
				throw new ArgumentException(
					string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorTestConditionTargetObjectIsNullTemplate,
					GetType().FullName));
			}

			// The resolved group GUID is cached per instance. The Group, GroupGuid and
			// GroupDnTemplate setters and Clone reset it to null, so the next Test resolves again.
			if (!cachedGroupGuid.HasValue)
			{
				cachedGroupGuid = GetGroupGuid(command);
			}

			// Empty means the group could not be resolved: a missing group or an unbindable DN
			// template. The object then counts as not a member, so ADM_NOT gives true and ADM_IS
			// gives false.
			if (cachedGroupGuid == Guid.Empty)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			AdmObjectWithParentGroups objectToCheckMembership =
				GetObjectToCheckMembership(command);

			// With no object to check, the result is the same as for a non-member.
			if (objectToCheckMembership == null)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			bool isGroupParent;
			// Direct mode checks only groups the object is listed in. Otherwise, membership
			// inherited through nested groups also counts.
			if (CheckDirectMembersOnly)
			{
				isGroupParent = objectToCheckMembership.
					IsDirectParentGroup(cachedGroupGuid.Value);
			}
			else
			{
				isGroupParent = objectToCheckMembership.
					IsParentGroup(cachedGroupGuid.Value);
			}

			if (isGroupParent)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
			}
			else
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
		}

		/// <summary>
		/// Gets the human readable description of instance
		/// </summary>
		/// <param name="objectName">Target object name</param>
		/// <returns>A string providing a description of the condition</returns>
		public override string GetDescription(string objectName)
		{
			string groupName = GetGroupDisplayName(false);
			return GetDescriptionImpl(objectName, groupName, false);
		}

		/// <summary>
		/// Gets human readable group's description
		/// </summary>
		/// <param name="objectName"></param>
		/// <returns></returns>
		public override string GetDescriptionXml(string objectName)
		{
			string groupName = GetGroupDisplayName(true);
			string message = GetDescriptionImpl(objectName, groupName, true);
			return FormattedMessageXml.BuildDocument(message);
		}

		#endregion

		#region IADmConditionInternal Members

		/// <summary>
		/// Process references to other objects and attributes in string properties of instances.
		/// </summary>
		/// <param name="targetObject">Object against which all validations will be
		/// performed.</param>
		/// <param name="customRetriever">Identifies custom objects for specific validations. Can be <c>null</c>.</param>
		/// <param name="warnings">List of warnings occured while processing references</param>
		/// <exception cref="InvalidReferenceException"/>
		public void ResolveContainedValueReferences(
			IAdmTop targetObject, IPropertyValueRetriever customRetriever,
			out string[] warnings)
		{
			// Warnings stay null when there is no DN template to resolve.
			warnings = null;
			if (!string.IsNullOrEmpty(GroupDnTemplate))
			{
				ValueReferencesHelper helper =
					new ValueReferencesHelper(
					Strings.ErrorInvalidReferenceInDnTemplate,
					Strings.ErrorInvalidReferencesInDnTemplate,
					string.Empty);

				// The template is overwritten with its resolved value, so value references in it
				// are resolved only once per instance.
				GroupDnTemplate = helper.ResolveValueReference(
					GroupDnTemplate, targetObject, customRetriever);

				warnings = helper.Warnings;
			}
		}

		#endregion

		#region IClonable members

		/// <summary>
		/// Deep copy of the object
		/// </summary>
		/// <returns>Cloned object</returns>
		public new object Clone()
		{
			GroupMembershipConditionBase clone =
				(GroupMembershipConditionBase)base.Clone();

			// The clone must not reuse this instance's resolved GUID, so it resolves its own on
			// first Test.
			clone.cachedGroupGuid = null;

			return clone;
		}

		#endregion

		#region ComBase members

		protected override string[] GetInvolvedProperties()
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Returns true if two conditions are equal
		/// </summary>
		/// <param name="obj">Condition to compare with</param>
		/// <returns>True if two objects are equals and false otherwise</returns>
		public override bool Equals(object obj)
		{
			GroupMembershipConditionBase condition =
				obj as GroupMembershipConditionBase;

			if (condition == null)
			{
				return false;
			}

			// A group that no longer exists is compared as Guid.Empty. Two conditions whose groups
			// are both missing can therefore be equal if the other fields match.
			Guid thisGroupGuid;
			try
			{
				thisGroupGuid = GroupGuid;
			}
			catch (COMException ex)
			{
				// if such group is not found in database
				// then there will be exception 0x80072030 from ADSI
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					thisGroupGuid = Guid.Empty;
				}
				else
				{
					throw;
				}
			}

			Guid otherGroupGuid;
			try
			{
				otherGroupGuid = condition.GroupGuid;
			}
			catch (COMException ex)
			{
				// if such group is not found in database
				// then there will be exception 0x80072030 from ADSI
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					otherGroupGuid = Guid.Empty;
				}
				else
				{
					throw;
				}
			}

			// One condition with a template and one without are never equal, even if their GUIDs
			// match.
			if (string.IsNullOrEmpty(GroupDnTemplate) !=
				string.IsNullOrEmpty(condition.GroupDnTemplate))
			{
				return false;
			}

			if (!string.IsNullOrEmpty(GroupDnTemplate))
			{
				if (GroupDnTemplate != condition.GroupDnTemplate)
				{
					return false;
				}
			}

			return base.Equals(obj) &&
				IsOperator == condition.IsOperator &&
				thisGroupGuid == otherGroupGuid &&
				CheckDirectMembersOnly == condition.CheckDirectMembersOnly;
		}

		/// <summary>
		/// Returns the hash code value
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode()
		{
			int hash = base.GetHashCode() ^ IsOperator.GetHashCode() ^
				CheckDirectMembersOnly.GetHashCode();
			Guid groupGuid;
			try
			{
				groupGuid = GroupGuid;
			}
			catch (COMException ex)
			{
				// if such group is not found in database
				// then there will be exception 0x80072030 from ADSI
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					groupGuid = Guid.Empty;
				}
				else
				{
					throw;
				}

			}
			// Guid.Empty is left out of the hash, matching Equals, which treats a missing group as
			// Empty.
			if (groupGuid != Guid.Empty)
			{
				hash ^= groupGuid.GetHashCode();
			}

			if (!string.IsNullOrEmpty(GroupDnTemplate))
			{
				hash ^= GroupDnTemplate.GetHashCode();
			}

			return hash;
		}

		/// <summary>
		/// Gets or sets true, if condition requires user to be in specified
		/// group
		/// </summary>
		[DirectorySerializableMember("adm-IsOperator")]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get
			{
				return isOperator;
			}
			set
			{
				isOperator = value;
			}
		}

		/// <summary>
		/// ADSI Group object to be used in evaluation
		/// </summary>
		public IADsGroup Group
		{
			get
			{
				// The group is bound lazily from the stored GUID the first time it is needed.
				if ((group == null) && (groupGuid != Guid.Empty))
				{
					group = (IADsGroup)AdmObjectBinder.BindToObject(groupGuid, this.ClientContext, Pipelined, null);
				}

				return AdsiHelper.GetPipelined(group, Pipelined);
			}
			set
			{
				group = AdsiHelper.GetPipelined(value, Pipelined);

				// Group, GUID and DN template are exclusive sources. Setting a group clears the
				// GUID and the cache, and a non-null group also clears the template.
				groupGuid = Guid.Empty;
				cachedGroupGuid = null;

				if (group != null)
				{
					groupDnTemplate = string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value that specifies whether only direct group membership
		/// check should be performed.
		/// </summary>
		[DirectorySerializableMember("adm-CheckDirectMembersOnly")]
		public bool CheckDirectMembersOnly
		{
			get
			{
				return checkDirectMembersOnly;
			}
			set
			{
				checkDirectMembersOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets the guid of group to be checked for membership
		/// </summary>
		[DirectorySerializableMember("adm-GroupGuid")]
		public Guid GroupGuid
		{
			get
			{
				// A stored GUID wins. Otherwise the GUID is read from the bound group through a
				// non-pipelined view.
				if (groupGuid != Guid.Empty)
				{
					return groupGuid;
				}

				if (Group == null)
				{
					return Guid.Empty;
				}

				return ((IAdmObject)AdsiHelper.GetPipelined(Group, false)).ObjectInfo.ObjectGuid;
			}
			set
			{
				// Group must be cleared first, because its setter resets groupGuid. Assigning
				// groupGuid before it would be lost.
				Group = null;
				groupGuid = value;
				cachedGroupGuid = null;
			}
		}

		/// <summary>
		/// Gets or sets the template of target group
		/// </summary>
		[DirectorySerializableMember("adm-GroupDNTemplate")]
		public string GroupDnTemplate
		{
			get
			{
				return groupDnTemplate;
			}
			set
			{
				groupDnTemplate = value;
				// A null or empty template leaves the group and GUID as they are.
				if (!string.IsNullOrEmpty(groupDnTemplate))
				{
					group = null;
					groupGuid = Guid.Empty;
					cachedGroupGuid = null;
				}
			}
		}

		#region Private methods

		private string GetGroupDisplayName(bool formatForXml)
		{
			ObjectNameFormattingOptions options =
				ObjectNameFormattingOptions.UseObjectTypeName;
			if (formatForXml)
			{
				options |= ObjectNameFormattingOptions.FormattedMessageXml;
			}
			else
			{
				options |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
			}

			// A template that still holds value references cannot be bound without a target
			// object, so it is shown as raw text.
			if (!string.IsNullOrEmpty(GroupDnTemplate))
			{
				// if contains any references

				if (ValueReferenceExpression.ContainsValueReferences(
					GroupDnTemplate))
				{
					return FormattedMessageUtils.EncloseObjectName(
						GroupDnTemplate, formatForXml);
				}
				else
				{
					return ObjectNameHelper.GetObjectName(
						new AdsPath("Adaxes", null, GroupDnTemplate), options);
				}
			}

			IADs group;
			try
			{
				group = AdsiHelper.GetPipelined(Group, false);
			}
			catch (COMException ex)
			{
				// if such group is not found in database
				// then there will be exception 0x80072030 from ADSI
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					// When the group is gone, its name is built from the stored GUID instead.
					return ObjectNameHelper.GetObjectName(
						// We can't use "new AdsPath(Group)" here, so use
						// the constructor accepting the object GUID.
						new AdsPath(groupGuid), options);
				}
				else
				{
					throw;
				}
			}

			if (group == null)
			{
				return string.Empty;
			}

			return ObjectNameHelper.GetObjectName(group, options);
		}

		internal abstract AdmObjectWithParentGroups GetObjectToCheckMembership(
			ICommand command);

		private Guid GetGroupGuid(ICommand command)
		{
			if (!string.IsNullOrEmpty(GroupDnTemplate))
			{
				IAdmObject admObject;
				try
				{
					// Any bind failure yields Guid.Empty, which Test treats as non-membership.
					// Only an invalid DN is logged, with the condition's description.
					admObject = AdmObjectBinder.BindToObject(
						new AdsPath("Adaxes", null, GroupDnTemplate), this.ClientContext, false, null);
				}
				catch (Exception ex)
				{
					if (ex is InvalidDNException)
					{
						string conditionDescriptionTemplate =
							GetDescription(ObjectNameHelper.GetObjectName((IADs)
								command.TargetObject, ObjectNameFormattingOptions.UseObjectTypeName |
								ObjectNameFormattingOptions.SurroundWithEnclosingSymbols));

						Logger.Log(2102,
							ex.Message, conditionDescriptionTemplate);
					}

					return Guid.Empty;
				}
				return admObject.ObjectInfo.ObjectGuid;
			}

			try
			{
				return GroupGuid;
			}
			catch (COMException ex)
			{
				// if such group is not found in database
				// then there will be exception 0x80072030 from ADSI
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					return Guid.Empty;
				}
				else
				{
					throw;
				}
			}
		}

		protected abstract string GetDescriptionImpl(string objectName,
			string groupName, bool forXml);

		#endregion

		#region Private fields

		private IADsGroup group;
		private Guid groupGuid = Guid.Empty;
		private string groupDnTemplate;
		private ADM_ISOPERATOR_ENUM isOperator;
		private bool checkDirectMembersOnly;

		// this is required when we don't know if some group is guid or DN template
		private Guid? cachedGroupGuid;

		#endregion
	}
}
