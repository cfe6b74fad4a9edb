using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// The admin condition that is true when a set of account options has or sets some flags.
	/// </summary>
	[Guid("B1D0D757-C5CC-48AE-85C2-ACA1170204F8")]
	[DirectorySerializable]
	[ComVisible(true)]
	public class AccountOptionsCondition : ConditionBase, IAdmAccountOptionsCondition, IAdmCondition
	{
		/// <summary>
		/// int.MinValue is the sign bit (0x80000000). It is borrowed as a synthetic "must change
		/// password" flag that comes from pwdLastSet, not from userAccountControl.
		/// </summary>
		private const int PasswordMustBeChangedFlag = int.MinValue;

		private int accountOptions;
		private int accountOptionsMask;
		private ADM_LOGICALOPERATION_ENUM logicalOperator = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;

		/// <summary>
		/// Initializes a new instance of the <see cref="AccountOptionsCondition"/> class.
		/// </summary>
		public AccountOptionsCondition()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AccountOptionsCondition"/> class using the specified client context and pipeline value.		
		/// </summary>
		/// <param name="clientContext">A client context for searching objects for value references.</param>
		/// <param name="pipelined">Indicates whether an object referenced in the account options is pipelined by a previous command.</param>
		public AccountOptionsCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AccountOptionsCondition"/> class using the specified parameters.		
		/// </summary>
		/// <param name="accountOptions">The account options value.</param>
		/// <param name="accountOptionsMask">
		/// The mask to be applied to the account options value and the <paramref name="accountOptions"/> value.
		/// </param>
		/// <param name="logicalOperator">The logical operator to group bit checks.</param>
		/// <param name="clientContext">A client context for searching objects for value references.</param>
		/// <param name="pipelined">Indicates whether an object referenced in the account options is pipelined by a previous command.</param>
		public AccountOptionsCondition(int accountOptions, int accountOptionsMask, ADM_LOGICALOPERATION_ENUM logicalOperator, 
			ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
		{
			this.accountOptions = accountOptions;
			this.accountOptionsMask = accountOptionsMask;
			this.logicalOperator = logicalOperator;
		}

		#region IAdmAccountOptionsCondition Members		

		/// <summary>
		/// Gets or sets a value of account options.
		/// </summary>
		[DirectorySerializableMember("adm-PropertyIntValue")]
		public int AccountOptionsValue
		{
			get { return this.accountOptions; }
			set { this.accountOptions = value; }
		}

		/// <summary>
		/// Gets or sets the account options mask.
		/// </summary>
		/// <remarks>
		/// These flags combine the values of the <see cref="ADS_USER_FLAG_ENUM"/> members.
		/// </remarks>
		[DirectorySerializableMember("adm-PropertyIntValueMask")]
		public int AccountOptionsMask
		{
			get { return this.accountOptionsMask; }
			set { this.accountOptionsMask = value; }
		}

		/// <summary>
		/// Gets or sets how bit checks in the mask must be combined.
		/// </summary>
		[DirectorySerializableMember("adm-ConditionLogicalOperation", DefaultValue = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)]
		public ADM_LOGICALOPERATION_ENUM LogicalOperator
		{
			get { return this.logicalOperator; }
			set { this.logicalOperator = value; }
		}

		#endregion

		#region IAdmCondition Members

		/// <summary>
		/// Gets a description of what is checked by the condition.
		/// </summary>
		public override string WhatIsChecked
		{
			get { return ConditionNameTemplates.AccountOptionsConditionWhatIsChecked; }
		}

		public override string GetDescription(string objectName)
		{
			return BuildOptionsDescription(false);
		}

		public override string GetDescriptionXml(string objectName)
		{
			return FormattedMessageXml.BuildDocument(this.BuildOptionsDescription(true));
		}

		#endregion

		/// <summary>
		/// Determines whether the command's target object complies with account options.
		/// </summary>
		/// <param name="command">The command which target object must comply with the account options.</param>
		/// <returns><c>True</c> if the command's target object complies with account options; otherwise <c>false</c>.</returns>
		public override bool Test(ICommand command)
		{
			#region Validate arguments

			if(command == null)
			{
				throw new ArgumentNullException("command");
			}

			if(command.TargetObject == null)
			{
				throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorTestConditionTargetObjectIsNullTemplate, GetType().FullName));
			}

			if(!(command.TargetObject is IADsUser))
			{
				throw new InappropriateObjectTypeException(Resources.Strings.ErrorAccountStatusConditionTestCantCastToUser);
			}

			#endregion

			int mask = this.AccountOptionsMask;
			// An empty mask checks nothing, so every user passes.
			if(mask == 0)
			{
				return true;
			}

			int targetAccountOptions = GetTargetObjectAccountOptions(command);
			int flags = this.AccountOptionsValue;

			if(this.LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
			{
				// AND: every masked bit must match. Example: mask 0x202, value 0x2, target 0x202
				// gives 0x2 against 0x202, so false.
				return (flags & mask) == (targetAccountOptions & mask);
			}
			else
			{
				// OR: one matching masked bit is enough. The loop shifts the bit left until it
				// passes the sign bit and becomes 0, so all 32 bits, including the synthetic flag,
				// are visited.
				for(int flag = 0x00000001; flag != 0; flag <<= 1)
				{
					if(((mask & flag) == flag) && ((flags & flag) == (targetAccountOptions & flag)))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a string representing the options.
		/// </summary>
		/// <param name="forXml"><c>True</c> for XML, <c>false</c> for plain text.</param>
		/// <returns>A string representing the options.</returns>
		private string BuildOptionsDescription(bool forXml)
		{
			StringBuilder sb = new StringBuilder();

			// Flags are listed from the lowest bit upward, so the description order is fixed by
			// bit value, not by how the user entered them.
			for(int flag = 0x00000001; flag != 0; flag <<= 1)
			{
				if((this.AccountOptionsMask & flag) == flag)
				{
					// The operator word goes only between items, never before the first one.
					if(sb.Length > 0)
					{
						sb.Append(' ');

						string logicalOperatorCaption = String.Empty;
						switch(LogicalOperator)
						{
							case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR:
								logicalOperatorCaption = ConditionNameTemplates.LogicalOperatorOr;
								break;
							case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND:
								logicalOperatorCaption = ConditionNameTemplates.LogicalOperatorAnd;
								break;
							default:
								break;
						}

						if(forXml)
						{
							logicalOperatorCaption = FormattedMessageUtils.EncloseObjectType(logicalOperatorCaption, forXml);
						}

						sb.Append(logicalOperatorCaption);
						sb.Append(' ');
					}

					// A masked bit that is clear in the value means the condition expects the
					// option to be off, and is shown with NOT.
					if((this.AccountOptionsValue & flag) == 0)
					{
						if(forXml)
						{
							sb.Append(FormattedMessageUtils.EnclosePropertyValue(ConditionNameTemplates.LogicalOperatorNot, forXml));
						}
						else
						{
							sb.Append(ConditionNameTemplates.LogicalOperatorNot);
						}

						sb.Append(' ');
					}

					string caption = GetAccountOptionDescription((ADS_USER_FLAG_ENUM)flag);

					if(String.IsNullOrEmpty(caption))
					{
						// A bit with no caption is shown in hex. For example, 0x10 shows as
						// "0x00000010".
						caption = String.Format(CultureInfo.InvariantCulture, "0x{0}", flag.ToString("X8", CultureInfo.InvariantCulture));
					}

					if(forXml)
					{
						caption = FormattedMessageUtils.EnclosePropertyName(caption, forXml);
					}

					sb.Append(caption);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Gets a description for the specified account option value.
		/// </summary>
		/// <param name="flag">The value of the account option.</param>
		/// <returns>A description for the specified account option value.</returns>
		private static string GetAccountOptionDescription(ADS_USER_FLAG_ENUM flag)
		{
			switch(flag)
			{
				case ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD: return ConditionNameTemplates.AccountOptionsNoPasswordRequired;
				case ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE: return ConditionNameTemplates.AccountOptionsCannotChangePassword;
				case ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED: return ConditionNameTemplates.AccountOptionsReversibleEncryption;
				case ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE: return ConditionNameTemplates.AccountOptionsAccountDisabled;
				case ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD: return ConditionNameTemplates.AccountOptionsPasswordNeverExpires;
				case ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED: return ConditionNameTemplates.AccountOptionsSmartCardRequired;
				case ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED: return ConditionNameTemplates.AccountOptionsSensitiveAccount;
				case ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY: return ConditionNameTemplates.AccountOptionsUseDesEncryption;
				case ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH: return ConditionNameTemplates.AccountOptionsDontRequireKerberos;
				// The synthetic flag is matched by casting, because it is not a member of
				// ADS_USER_FLAG_ENUM.
				case (ADS_USER_FLAG_ENUM)PasswordMustBeChangedFlag: return ConditionNameTemplates.AccountOptionsMustChangePassword;
				default: break;
			}

			return String.Empty;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// <c>True</c> if the specified object is equal to the current object; otherwise <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			AccountOptionsCondition ac = obj as AccountOptionsCondition;
			if(ac == null)
			{
				return false;
			}

			// Equality covers the base fields plus all three settings, and GetHashCode combines
			// the same fields.
			return base.Equals(obj) &&
				this.AccountOptionsValue == ac.AccountOptionsValue &&
				this.AccountOptionsMask == ac.AccountOptionsMask &&
				this.LogicalOperator == ac.LogicalOperator;
		}

		/// <summary>
		/// Serves as a hash function for this type.
		/// </summary>
		/// <returns>A hash code for the current object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode() ^ 
				this.AccountOptionsValue.GetHashCode() ^ 
				this.AccountOptionsMask.GetHashCode() ^
				this.LogicalOperator.GetHashCode();
		}

		protected override string[] GetInvolvedProperties()
		{
			// pwdLastSet is listed because the synthetic flag is derived from it.
			return new string[] { "userAccountControl", "pwdLastSet" };
		}

		/// <summary>
		/// Gets the specific command's target object account options.
		/// </summary>
		/// <param name="command">The command which target object account options are to be fetched.</param>
		/// <returns>The specified command's target object account options.</returns>
		private int GetTargetObjectAccountOptions(ICommand command)
		{
			int result = 0;

			object[] userAccountControls = GetPropertyValues(command, "userAccountControl");

			bool processPasswordLastSetFlag = false;

			// With no userAccountControl, an object being created is assumed to get the
			// directory's default flags: disabled normal account, plus password-not-required for
			// computers. Any other operation is taken as 0.
			if(userAccountControls == null || userAccountControls.Length == 0)
			{
				if(((IAdmAction)command.Action).IsOperationOfType((IAdmTop)command.TargetObject, "create"))
				{
					result = (int)(ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE |
						ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT);

					if(command.TargetObject != null && StringComparer.InvariantCultureIgnoreCase.Equals(((IADs)command.TargetObject).Class, "computer"))
					{
						result |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
					}
				}
			}
			else
			{
				object val = userAccountControls[0];

				// A value that is not an int leaves the options as 0.
				if(val is int)
				{
					result = (int)val;
				}
			}

			if((this.AccountOptionsMask & (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) ==
				(int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE)
			{
				// The bit from userAccountControl is discarded for this flag. Its value is taken
				// only from adm-CanNotChangePassword.
				result &= ~(int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;

				object[] canNotChangePasswordValues;
				try
				{
					canNotChangePasswordValues = GetPropertyValues(command, "adm-CanNotChangePassword");
				}
				catch(COMException ex)
				{
					// Error 8240 is treated as "no value", so the flag stays clear. Any other
					// error propagates.
					if(ex.ErrorCode == ComHresult.FromWin32(8240))
					{
						canNotChangePasswordValues = null;
					}
					else
					{
						throw;
					}
				}

				if(canNotChangePasswordValues != null && canNotChangePasswordValues.Length != 0)
				{
					object value = canNotChangePasswordValues[0];

					if(value is bool && (bool)value == true)
					{
						result |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
					}
				}
			}

			if((this.AccountOptionsMask & PasswordMustBeChangedFlag) ==
				PasswordMustBeChangedFlag)
			{
				// The sign bit of userAccountControl is discarded here and rebuilt from
				// pwdLastSet.
				result &= ~PasswordMustBeChangedFlag;
				processPasswordLastSetFlag = true;
			}

			if(processPasswordLastSetFlag)
			{
				object[] passwordLastChangeDates;
				try
				{
					passwordLastChangeDates = GetPropertyValues(command, "pwdLastSet");
				}
				catch (COMException ex)
				{
					if (ex.ErrorCode == ComHresult.FromWin32(8240))
					{
						passwordLastChangeDates = null;
					}
					else
					{
						throw;
					}
				}
				if(passwordLastChangeDates != null && passwordLastChangeDates.Length != 0)
				{
					object o = passwordLastChangeDates[0];
					if(o is IADsLargeInteger)
					{
						IADsLargeInteger li = (IADsLargeInteger)o;
						// A pwdLastSet of zero, with both halves 0, sets the synthetic must-change
						// flag. Any other value leaves it clear.
						if(li.LowPart == 0 && li.HighPart == 0)
						{
							result |= PasswordMustBeChangedFlag;
						}
					}
				}
			}

			return result;
		}
	}
}
