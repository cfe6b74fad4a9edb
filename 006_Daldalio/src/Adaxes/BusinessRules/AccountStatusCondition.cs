namespace Daldalio.Adaxes.BusinessRules
{

using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

/// <summary>
/// Represents a condition that checks user account status.
/// </summary>
/// <remarks>
/// This condition checks the <c>userAccountControl</c> property of a user
/// and whether the user account is locked.
/// </remarks>
/// <seealso cref="ConditionBase"/>
/// <seealso cref="IAdmCondition"/>
[Guid("4C825B7C-1777-4561-925E-1BC7A736F232")]
[DirectorySerializable]
[ComVisible(true)]
public class AccountStatusCondition : ConditionBase, IAdmAccountStatusCondition
{

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="AccountStatusCondition"/> class.
	/// </summary>
	public AccountStatusCondition()
	{}

	/// <summary>
	/// Initializes a new instance of the <see cref="AccountStatusCondition"/> class.
	/// </summary>
	/// <param name="clientContext">
	/// Client context. The value may be <c>null</c>, if <mref location="ClientContext.Default"/>
	/// will be used.
	/// </param>
	/// <param name="pipelined">
	/// Check Lorverio SDK help for COM-interop <c>Pipelined</c> explanation.
	/// </param>
	public AccountStatusCondition(ClientContext clientContext, bool pipelined)
		: base (clientContext, pipelined)
	{}

	/// <summary>
	/// Initializes a new instance of the <see cref="AccountStatusCondition"/> class.
	/// </summary>
	/// <param name="accountStatus">The account status.</param>
	/// <param name="clientContext">
	/// Client context. The value may be <c>null</c>, if <mref location="ClientContext.Default"/>
	/// will be used.
	/// </param>
	public AccountStatusCondition(
		ADM_ACCOUNTSTATUS_ENUM accountStatus,
		ClientContext clientContext,
		bool pipelined)
		: base (clientContext, pipelined)
	{
		AccountStatus = accountStatus;
	}

	#endregion

	#region Public properties

	#region IAdmAccountStatusCondition's implementation

	/// <summary>
	/// Gets or sets the account status.
	/// </summary>
	/// <value>The account status.</value>
	[DirectorySerializableMember("adm-AccountStatus")]
	public ADM_ACCOUNTSTATUS_ENUM AccountStatus
	{
		get
		{
			return accountStatus;
		}
		set
		{
			accountStatus = value;
		}
	}

	#endregion

	#endregion

	#region Public methods

	/// <summary>
	/// Determine if this condition is true for the given command.
	/// </summary>
	/// <param name="command">
	/// The given command (request).
	/// </param>
	/// <returns>
	/// <see langword="true" />, if requested status corresponds to account status.
	/// </returns>
	/// <override>See the ancestor's comment.</override>
	/// <remarks>
	/// Checks the <c>ADS_UF_ACCOUNTDISABLE</c> flag of <c>userAccountControl</c> attribute
	/// of the target object. If the flag is set, the user account
	/// will be considered as disabled; enabled otherwise.
	/// <para>
	/// Also checks whether the user account of the target object is locked.
	/// </para>
	/// </remarks>
	public override bool Test(ICommand command)
	{
		if (command == null)
		{
			throw new ArgumentNullException("command");
		}
		if (command.TargetObject == null)
		{
			throw new ArgumentException(
				string.Format(System.Globalization.CultureInfo.CurrentCulture,
					Strings.ErrorTestConditionTargetObjectIsNullTemplate,
					GetType().FullName));
		}
		if (!(command.TargetObject is IADsUser))
		{
			throw new InappropriateObjectTypeException(
				Strings.ErrorAccountStatusConditionTestCantCastToUser);
		}

		// Enabled/Disabled are tested from userAccountControl, Locked/NotLocked from the user
		// object's IsAccountLocked; any other status value makes the condition false.
		if ((accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_ENABLED) ||
			(accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_DISABLED))
		{
			bool accountIsDisabled = GetAccountDisabledValue(command);
			if ((accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_DISABLED && accountIsDisabled) ||
				(accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_ENABLED && !accountIsDisabled))
			{
				return true;
			}
			return false;
		}
		if ((accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_LOCKED) ||
			(accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_NOTLOCKED))
		{
			bool accountIsLocked = GetAccountLockedValue(command);
			if ((accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_LOCKED && accountIsLocked) ||
				(accountStatus == ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_NOTLOCKED && !accountIsLocked))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	#endregion

	#region Protected methods

	/// <override>See base class for comments.</override>
	protected override string[] GetInvolvedProperties()
	{
		// Only userAccountControl is listed, since the locked state is read from the user object
		// rather than from a property value.
		return new string[]{ "userAccountControl" };
	}

	#endregion

	#region ConditionBase's overriden

	/// <summary>
	/// Gets condition description starting with "checks that...".
	/// </summary>
	public override string WhatIsChecked
	{
		get
		{
			return ConditionNameTemplates.AccountStatusConditionWhatIsChecked;
		}
	}

	/// <override>See base class for comments.</override>
	public override string GetDescription(string objectName)
	{
		return StatusDescription;
	}

	/// <override>See base class for comments.</override>
	public override string GetDescriptionXml(string objectName)
	{
		// The encoder is closed before the document is built; the encoded string is already
		// complete by then.
		XmlEncoder encoder = new XmlEncoder();
		string statusDescriptionXml = encoder.XmlElementTextEncode(StatusDescription);
		encoder.Close();
		return FormattedMessageXml.BuildDocument(statusDescriptionXml);
	}

	#endregion

	#region Other overridden

	/// <summary>
	/// Determines whether this instance is equals to the specified object.
	/// </summary>
	/// <param name="obj">The specified <see cref="T:System.Object"/>.</param>
	/// <returns>
	/// <c>true</c> if the passed object is a <see cref="AccountStatusCondition"/>
	/// that the base class considers equal and that has the same account status;
	/// otherwise <c>false</c>.
	/// </returns>
	public override bool Equals(object obj)
	{
		// A null or non-matching type yields false through the as-cast.
		AccountStatusCondition other = obj as AccountStatusCondition;
		if (other == null)
		{
			return false;
		}

		// Passes the original object to the base comparison; the status comparison applies only
		// after the base agrees.
		return base.Equals(obj) &&
			(AccountStatus == other.AccountStatus);
	}

	/// <summary>
	/// Serves as a hash function for a AccountStatusCondition.
	/// </summary>
	/// <returns>
	/// A hash code for this AccountStatusCondition, suitable for use in hashing
	/// algorithms and data structures like a hash table.
	/// </returns>
	public override int GetHashCode()
	{
		return base.GetHashCode() ^ AccountStatus.GetHashCode();
	}

	#endregion

	#region Private (auxiliary) methods

	// Returns description string of account status condition
	private string StatusDescription
	{
		get
		{
			switch (AccountStatus)
			{
			case ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_ENABLED:
				return ConditionNameTemplates.AccountStatusConditionDescriptionEnabled;
			case ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_DISABLED:
				return ConditionNameTemplates.AccountStatusConditionDescriptionDisabled;
			case ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_LOCKED:
				return ConditionNameTemplates.AccountStatusConditionDescriptionLocked;
			case ADM_ACCOUNTSTATUS_ENUM.ADM_ACCOUNTSTATUS_NOTLOCKED:
				return ConditionNameTemplates.AccountStatusConditionDescriptionNotLocked;
			default:
				// Unrecognised statuses still produce a description rather than an empty string.
				return ConditionNameTemplates.AccountStatusConditionDescriptionUnknownStatus;
			}
		}
	}


	// This function gets the disabled state of the user account
	// from the userAccountControl property
	private bool GetAccountDisabledValue(ICommand command)
	{
		object[] pvalues = GetPropertyValues(command, "userAccountControl");
		if ((pvalues == null) || (pvalues.Length == 0))
		{
			// With no userAccountControl value, a create operation is treated as disabled and any
			// other operation as enabled.
			if (command.Action.IsOperationOfType(command.TargetObject, "create"))
			{
				return true;
			}
			return false;
		}
		// Only the account-disable bit decides the result; all other userAccountControl flags are
		// ignored.
		return (((ADS_USER_FLAG_ENUM)pvalues[0]) & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)
			== ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
	}

	// This function checks whether the target user account is locked.
	private static bool GetAccountLockedValue(ICommand command)
	{
		// These checks repeat Test's own guards so the helper stays self-contained; when called
		// from Test they never fire.
		if (command == null)
		{
			throw new ArgumentNullException("command");
		}
		if (command.TargetObject == null)
		{
			return false;
		}
		IADsUser user = command.TargetObject as IADsUser;
		if (user == null)
		{
			return false;
		}
		return user.IsAccountLocked;
	}

	#endregion

	private ADM_ACCOUNTSTATUS_ENUM accountStatus;

} // class AccountStatusCondition

} // namespace Daldalio.Lorverio.BusinessRules
