/*
 * Represents a user in property-set form by adding UserPrincipalName, SamAccountName, Sid and
 * LinkedMasterAccount, each a string entry, to the organizational person set. The parameterless
 * constructor only registers these entries. The internal constructor fills the base fields through
 * Init, sets the three identity values and then marks every property unmodified. Because their
 * setters are private, that constructor is the only way code outside the class can set those three
 * values.
 */
using System;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represents a property set for user objects as it is in the new Admin Console API.
	/// </summary>
	internal class UserPropertySet : OrgPersonPresentationObjectPropertySet
	{
		private const string UserPrincipalNameFieldName = "UserPrincipalName";
		private const string SamAccountNameFieldName = "SamAccountName";
		private const string SidFieldName = "Sid";
		private const string LinkedMasterAccountName = "LinkedMasterAccount";

		public UserPropertySet()
		{
			// These entries must be registered before any getter or setter indexes Properties by
			// these names.
			this.Properties.Add(UserPrincipalNameFieldName, new PSProperty(UserPrincipalNameFieldName, StringPSPropertyConverter.Instance));
			this.Properties.Add(SamAccountNameFieldName, new PSProperty(SamAccountNameFieldName, StringPSPropertyConverter.Instance));
			this.Properties.Add(SidFieldName, new PSProperty(SidFieldName, StringPSPropertyConverter.Instance));
			this.Properties.Add(LinkedMasterAccountName, new PSProperty(LinkedMasterAccountName, StringPSPropertyConverter.Instance));
		}

		internal UserPropertySet(
			Guid guid,
			string city,
			string company,
			string department,
			string displayName,
			string fax,
			string firstName, 
			string homePhone,
			string initials,
			string lastName,
			string mobilePhone,
			string notes,
			string office,
			string[] otherFax,
			string[] otherHomePhone,
			string[] otherTelephone,
			string pager,
			string phone,
			string postalCode,
			string simpleDisplayName,
			string stateOrProvince,
			string streetAddress, 
			string title,
			string webPage, 
			string windowsEmailAddress,
			RecipientType recipientType,
			string userPrincipalName,
			string samAccountName,
			string sid) : this()
		{
			// Because this() has already run, all four entries exist before Init and the setters
			// below use them.
			this.Init(
				guid,
				city,
				company,
				department,
				displayName,
				fax,
				firstName,
				homePhone,
				initials,
				lastName,
				mobilePhone,
				notes,
				office,
				otherFax,
				otherHomePhone,
				otherTelephone,
				pager,
				phone,
				postalCode,
				simpleDisplayName,
				stateOrProvince,
				streetAddress,
				title,
				webPage,
				windowsEmailAddress,
				recipientType);
			// LinkedMasterAccount is not among the constructor arguments and stays unset here.
			this.UserPrincipalName = userPrincipalName;
			this.SamAccountName = samAccountName;
			this.Sid = sid;
			// This is called after every assignment, so the values set by Init and by the three
			// setters are all covered by the unmodified mark.
			this.MarkAllPropertiesAsUnmodified();
		}

		/// <summary>
		/// Gets or sets the Sid of the user.
		/// </summary>
		public string Sid
		{
			get
			{
				return this.Properties[SidFieldName].GetValueAs<string>();
			}
			private set
			{
				this.Properties[SidFieldName].Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the user's sAMAccountName.
		/// </summary>
		public string SamAccountName
		{
			get
			{
				return this.Properties[SamAccountNameFieldName].GetValueAs<string>();
			}
			private set
			{
				this.Properties[SamAccountNameFieldName].Value = value;
			}
		}

		/// <summary>
		/// Gets the UPN of the user.
		/// </summary>
		public string UserPrincipalName
		{
			get
			{
				return this.Properties[UserPrincipalNameFieldName].GetValueAs<string>();
			}
			private set
			{
				this.Properties[UserPrincipalNameFieldName].Value = value;
			}
		}

		public string LinkedMasterAccount
		{
			get
			{
				return this.Properties[LinkedMasterAccountName].GetValueAs<string>();
			}
			// Unlike the three identity properties, this setter is public, so callers can change
			// the linked master account after construction.
			set
			{
				this.Properties[LinkedMasterAccountName].Value = value;
			}
		}
	}
}
