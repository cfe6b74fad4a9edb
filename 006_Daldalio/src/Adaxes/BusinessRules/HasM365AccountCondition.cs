/*
 * Business-rule condition that tests whether a command's target object has a Microsoft 365 account
 * and compares that answer with the configured IsOperator. Test requires a target that implements
 * IAdmM365Account, treats objects in an Azure AD directory as always having an account, and
 * otherwise checks for a non-empty M365 object id. The operator is stored under adm-IsOperator and
 * takes part in equality and hashing. It also selects the positive or negated wording that
 * GetDescription and GetDescriptionXml both build through one private helper.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.CommandPipeline;
using Strings = Daldalio.Adaxes.Resources.Strings;
using ConditionNameTemplates = Daldalio.Adaxes.Resources.ConditionNameTemplates;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// Checks if the given user has account in M365.
	/// </summary>
	[Guid("41b0c363-9A11-42ae-bbdc-052c487a3419")]
	[DirectorySerializable]
	[ComVisible(true)]
	public class HasM365AccountCondition : ConditionBase, IAdmHasM365AccountCondition
	{
		#region Public constructors

		/// <summary>
		/// Creates new instance of the <see cref="HasM365AccountCondition"/>.
		/// </summary>
		public HasM365AccountCondition()
		{
			// A condition built without an operator defaults to IS, so it tests for the presence
			// of an account.
			isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		public HasM365AccountCondition(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		/// <summary>
		/// Creates new instance of the <see cref="HasM365AccountCondition"/>
		/// with specified value of <paramref name="clientContext"/>, <paramref name="pipelined"/> and <paramref name="isOperator"/>.
		/// </summary>
		/// <param name="isOperator">Specifies the way of the conditon's test.</param>
		/// <param name="clientContext"></param>
		/// <param name="pipelined"></param>
		public HasM365AccountCondition(ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			this.isOperator = isOperator;
		}

		#endregion

		#region IADmHasM365AccountCondition Members

		#region IADmHasM365AccountCondition Properties

		/// <summary>
		/// Gets or sets the way of the condition test.
		/// </summary>
		[DirectorySerializableMember("adm-IsOperator")]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
			set { isOperator = value; }
		}
		#endregion

		public override string WhatIsChecked
		{
			get
			{
				return ConditionNameTemplates.HasM365AccountConditionWhatIsChecked;
			}
		}

		public override string GetDescription(string objectName)
		{
			return GetDescriptionImpl(objectName, false);
		}

		public override string GetDescriptionXml(string objectName)
		{
			return GetDescriptionImpl(objectName, true);
		}

		/// <summary>
		/// Both null checks throw rather than return false, so a missing command or target reaches
		/// the caller as an argument error.
		/// </summary>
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

			// The target must implement IAdmM365Account; any other object type raises
			// InappropriateObjectTypeException naming the expected interface, instead of
			// evaluating to false.
			Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account m365Account = command.TargetObject as Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account;

			if (m365Account == null)
			{
				throw new InappropriateObjectTypeException(
					string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorTestConditionFailToCastTargetObjectTemplate,
					typeof(Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account)));
			}

			// The directory-type test comes first, so an AzureAD object counts as having an
			// account even when M365ObjectId is Guid.Empty; for any other directory an empty id
			// means no account.
			var hasM365Account = 
				((IAdmTop)command.TargetObject).DirectoryType == Directory.DirectoryType.AzureAD
				||
				m365Account.M365ObjectId != Guid.Empty;
			// The outcome is matched against the operator: with IS the condition holds when the
			// account exists, with ISNOT when it does not.
			if (hasM365Account)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
			}
			else
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
		}
		#endregion

		#region ComBase members

		protected override string[] GetInvolvedProperties()
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Objects of any other type, including null, are unequal; otherwise the base comparison
		/// and the operator must both match.
		/// </summary>
		public override bool Equals(object obj)
		{
			HasM365AccountCondition condition = obj as HasM365AccountCondition;

			if (condition == null)
			{
				return false;
			}

			return base.Equals(obj)
				&& IsOperator == condition.IsOperator;
		}

		/// <summary>
		/// Uses the same operator value that Equals compares, so equal conditions produce equal
		/// hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode()
				^ isOperator.GetHashCode();
		}

		#region Private members

		/// <summary>
		/// A null or empty objectName selects a fixed phrase with no placeholder; otherwise the
		/// name is formatted into the template.
		/// </summary>
		private string GetDescriptionImpl(string objectName, bool forXml)
		{
			// The encoder exists only for XML output and is closed in the finally block on every
			// return path.
			XmlEncoder xmlEncoder = forXml ? new XmlEncoder() : null;
			try
			{
				string description;

				if (string.IsNullOrEmpty(objectName))
				{
					description = (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS) ?
						ConditionNameTemplates.HasAccountInM365 :
						ConditionNameTemplates.HasNotAccountInM365;
				}
				else
				{
					string template = (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS) ?
						ConditionNameTemplates.HasAccountInM365Template :
						ConditionNameTemplates.HasNotAccountInM365Template;

					description = string.Format(
						CultureInfo.CurrentCulture, template, objectName);
				}

				if (!forXml)
				{
					return description;
				}
				else
				{
					// The description is element-encoded before being wrapped, so characters in
					// the object name cannot break the XML document.
					return FormattedMessageXml.BuildDocument(
						xmlEncoder.XmlElementTextEncode(description));
				}
			}
			finally
			{
				if (!(xmlEncoder is null)) xmlEncoder.Close();
			}
		}

		private ADM_ISOPERATOR_ENUM isOperator;

		#endregion
	}
}
