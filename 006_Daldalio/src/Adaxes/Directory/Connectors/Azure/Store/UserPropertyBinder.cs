/*
 * Translates between Microsoft Graph User objects and directory-style backend attributes through
 * one lazily built singleton binder that holds a table of property mappings and one relationship
 * mapping. Each mapping copies a Graph value onto a backend object in CopyToBackendObject, and it
 * applies ADSI-style set, append and delete requests back onto the User. Several mappings write
 * into the same userAccountControl attribute, so each one changes only its own bit and adds that
 * bit to the attribute's property mask. The nested classes cover cases that are not one-to-one:
 * flag bits, a composite organization record, a derived country code, an inverted boolean,
 * XML-encoded licenses, a numeric user type and length truncation.
 */
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	/// <summary>
	/// Its constructor is private, so Instance is the only way to get the binder, and every caller
	/// shares the one table assembled in CreateInstance.
	/// </summary>
	internal class UserPropertyBinder : AzureADPropertyBinder<User>
	{
		// Win32 error codes and ADSI HRESULT used for exceptions
		private const int ErrorIllegalModOperation = 8311;
		private const int ErrorSingleValueConstraint = 8321;
		private const int AdsBadParameter = unchecked((int)0x80005008);

		/// <summary>
		/// Lazy builds the table on first access to Instance; with the default thread-safety mode,
		/// concurrent first callers still get a single instance.
		/// </summary>
		private static readonly Lazy<UserPropertyBinder> instance
			= new Lazy<UserPropertyBinder>(CreateInstance);

		public static UserPropertyBinder Instance
		{
			get { return instance.Value; }
		}

		private static UserPropertyBinder CreateInstance()
		{
			// Generic entries map a User property straight to a backend attribute name. The nested
			// subclasses are used where a value must be converted, split, inverted or derived.
			var properties = new AzureADPropertyInfo[]
			{
				new AboutMePropertyInfo(),
				new AccountEnabledPropertyInfo(),

				#region User properties

				new SimpleAzureADPropertyInfo<string>(
					user => user.AgeGroup,
					"ageGroup"),
				new DateTimeAzureADPropertyInfo(
					user => user.Birthday,
					"birthday"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.BusinessPhones,
					"telephoneNumber", true),
				new SimpleAzureADPropertyInfo<string>(
					user => user.City,
					"l"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.CompanyName,
					"company"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.ConsentProvidedForMinor,
					"consentProvidedForMinor"),				
				new CountryPropertyInfo(),
				new DateTimeAzureADPropertyInfo(
					user => user.CreatedDateTime,
					"adm-AzureWhenCreated"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.CreationType,
					"creationType"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.Department,
					"department"),
				new DisplayNameAzureADPropertyInfo(
					user => user.DisplayName),
				new DateTimeAzureADPropertyInfo(
					user => user.EmployeeHireDate,
					"employeeHireDate"),
				new DateTimeAzureADPropertyInfo(
					user => user.EmployeeLeaveDateTime,
					"employeeLeaveDateTime"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.EmployeeId,
					"employeeID"),
				new EmployeeOrgDataPropertyInfo(),
				new SimpleAzureADPropertyInfo<string>(
					user => user.EmployeeType,
					"employeeType"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.FaxNumber,
					"facsimileTelephoneNumber"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.GivenName,
					"givenName"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.Interests,
					"interests"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.JobTitle,
					"title"),
				new DateTimeAzureADPropertyInfo(
					user => user.LastPasswordChangeDateTime,
					"adm-AzurePwdLastSet"),
				new DateTimeAzureADPropertyInfo(
					user => user.SignInSessionsValidFromDateTime,
					"signInSessionsValidFromDateTime"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.Mail,
					"mail"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.MailNickname,
					"mailNickname"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.MobilePhone,
					"mobile"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.MySite,
					"wWWHomePage"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.OfficeLocation,
					"physicalDeliveryOfficeName"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.OtherMails,
					"otherMailbox"),
				new PasswordPoliciesPropertyInfo(),
				new PasswordProfilePropertyInfo(),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.PastProjects,
					"pastProjects"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.PostalCode,
					"postalCode"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.PreferredLanguage,
					"preferredLanguage"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.ProxyAddresses,
					"proxyAddresses"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.Responsibilities,
					"responsibilities"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.Schools,
					"schools"),
				new InvertBoolPropertyInfo(
					user => user.ShowInAddressList,
					"msExchHideFromAddressLists"),
				new MultiValuedAzureADPropertyInfo<string>(
					user => user.Skills,
					"skills"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.State,
					"st"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.StreetAddress,
					"streetAddress"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.Surname,
					"sn"),
				new SimpleAzureADPropertyInfo<string>(
					user => user.UserPrincipalName,
					"adm-AzureUserPrincipalName"),

				new OnPremisesDomainPropertyInfo(
					obj => obj.OnPremisesDomainName),

				new OnPremisesSecurityIdentifierPropertyInfo(),

				new OnPremisesImmutableIdPropertyInfo(),

				new SimpleAzureADPropertyInfo<bool?>(
					user => user.OnPremisesSyncEnabled,
					"onPremisesSyncEnabled", true),
				new DateTimeAzureADPropertyInfo(
					user => user.OnPremisesLastSyncDateTime,
					"onPremisesLastSyncDateTime"),
				new SignInActivityPropertyInfo(),				
				new AssignedLicensesPropertyInfo(),
				new UserTypePropertyInfo()

				#endregion
			};

			// The manager relationship is the only relationship mapped, and it is single-valued.
			var relationships = new IAzureADRelationshipInfo[]
			{
				new AzureADSingleValuedRelationshipInfo(
					obj => obj.Manager,
					"manager")
			};

			return new UserPropertyBinder(properties, relationships);
		}

		private UserPropertyBinder(AzureADPropertyInfo[] properties,
			IAzureADRelationshipInfo[] relationships)
			: base(properties, relationships)
		{
		}

		/// <summary>
		/// Base for Graph properties stored as bits of userAccountControl. Subclasses share that
		/// attribute, so each one does a read-modify-write of its own bit rather than replacing the
		/// whole value.
		/// </summary>
		private abstract class UserAccountControlRelatedPropertyInfo
			: SingleAzureADPropertyInfo
		{
			public override IList<string> BackendPropertyNames
			{
				get
				{
					return new[]
						{
							AttributeNames.UserAccountControl
						};
				}
			}

			/// <summary>
			/// Every subclass routes a replace of userAccountControl through here and then
			/// interprets the flags it owns in its typed overload.
			/// </summary>
			public override void SetAdsiValue(User obj, string adsiPropertyName,
				IReadOnlyCollection<object> values)
			{
				// Null or empty input counts as 0, with every flag clear. For example, clearing
				// the attribute makes AccountEnabled true. A non-int element fails the cast.
				int value = values.IsNullOrEmpty() ?
					0 : (int)values.ElementAt(0);

				SetAdsiValue(obj, (ADS_USER_FLAG_ENUM)value);
			}

			public override bool AppendAdsiValues(User obj, string adsiPropertyName,
				IReadOnlyCollection<object> values)
			{
				// A bit-flag attribute can only be replaced as a whole, so append and delete
				// requests are rejected with ErrorIllegalModOperation.
				throw new ComExceptionBuilder(
					ComHresult.FromWin32(ErrorIllegalModOperation), (Exception)null)
					.CreateException();
			}

			public override bool DeleteAdsiValues(User obj, string adsiPropertyName,
				IReadOnlyCollection<object> values)
			{
				throw new ComExceptionBuilder(
					ComHresult.FromWin32(ErrorIllegalModOperation), (Exception)null)
					.CreateException();
			}

			protected abstract void SetAdsiValue(User obj, ADS_USER_FLAG_ENUM value);

			/// <summary>
			/// Reads the current userAccountControl (0 if absent) and sets or clears the given
			/// bits. For example, 0x200 with ADS_UF_ACCOUNTDISABLE (0x2) and value true becomes
			/// 0x202, and the same call with false gives 0x200. It then writes the value back and
			/// records the bits in the attribute's mask.
			/// </summary>
			protected static void SetFlagValue(bool value, ADS_USER_FLAG_ENUM mask, IAdmObject obj)
			{
				IAdmPropertyList propList = (IAdmPropertyList)obj;

				int currValue = AdsiHelper.GetAttributeValue<int>((IADsPropertyList)propList,
					AttributeNames.UserAccountControl, 0);

				int currMask = AdsiHelper.GetPropertyMask(propList,
					AttributeNames.UserAccountControl);

				if (value)
				{
					currValue |= ((int)mask);
				}
				else
				{
					currValue &= ~((int)mask);
				}

				obj.Put(AttributeNames.UserAccountControl, currValue);

				// The mask is widened whether the bit was set or cleared, so it builds up every
				// bit any subclass has written to this object.
				currMask |= ((int)mask);

				propList.PutPropertyItemMask(
					AttributeNames.UserAccountControl, currMask);
			}
		}

		private class AccountEnabledPropertyInfo
			: UserAccountControlRelatedPropertyInfo
		{
			protected override string AzureADPropertyName
			{
				get { return AzureADExtensions.ExtractPropertyName<User>(u => u.AccountEnabled); }
			}

			protected override void CopyToBackendObject(User obj,
				IList<string> relativePaths, IAdmObject backendObj)
			{
				bool? value = obj.AccountEnabled;

				// A null AccountEnabled leaves the backend bit and the mask untouched.
				if (!value.HasValue)
					return;

				// The Graph flag is the inverse of the backend bit: enabled true clears
				// ADS_UF_ACCOUNTDISABLE.
				SetFlagValue(!value.Value, ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, backendObj);
			}

			protected override void SetAdsiValue(User obj, ADS_USER_FLAG_ENUM value)
			{
				// The account counts as enabled only when the disable bit is clear in the incoming
				// flags.
				obj.AccountEnabled = (((int)value & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == 0);
			}
		}

		private class PasswordPoliciesPropertyInfo
			: UserAccountControlRelatedPropertyInfo
		{
			protected override string AzureADPropertyName
			{
				get { return AzureADExtensions.ExtractPropertyName<User>(u => u.PasswordPolicies); }
			}

			/// <summary>
			/// Always true because SetAdsiValue merges into the existing PasswordPolicies string
			/// rather than replacing it, so that string must already be loaded on the User.
			/// </summary>
			public override bool IsCurrentValueRequiredForModification(string adsiPropertyName)
			{
				return true;
			}

			protected override void CopyToBackendObject(User obj,
				IList<string> relativePaths, IAdmObject backendObj)
			{
				// Null or empty PasswordPolicies gives false, so the don't-expire bit is cleared.
				SetFlagValue(
					HasDisablePasswordExpiration(obj.PasswordPolicies),
					ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD,
					backendObj);
			}

			public override void CopyToDeletedBackendObject(User obj,
				IAdmObject backendObj, bool initialSync)
			{
				// For a deleted object the bit is reset only during the initial sync. Later syncs
				// leave it as it was.
				if (!initialSync)
					return;

				SetFlagValue(false, ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, backendObj);
			}

			protected override void SetAdsiValue(User obj, ADS_USER_FLAG_ENUM value)
			{
				string currValue = obj.PasswordPolicies?.Trim();

				// Setting the flag: an empty value or "None" is replaced outright by
				// "DisablePasswordExpiration".
				if ((((int)value & (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0))
				{
					if (string.IsNullOrEmpty(currValue)
						|| currValue.Equals("None", StringComparison.OrdinalIgnoreCase))
					{
						obj.PasswordPolicies = "DisablePasswordExpiration";
						return;
					}

					// Otherwise the other policies are kept, any "None" token is dropped, and the
					// policy is appended. For example, "DisableStrongPassword, None" becomes
					// "DisableStrongPassword,DisablePasswordExpiration".
					List<string> policies = currValue
						.Split(',')
						.Select(p => p.Trim())
						.Where(p => !p.Equals("None", StringComparison.OrdinalIgnoreCase))
						.ToList();

					// If the policy is already present, the string is left unchanged.
					if (policies.Contains("DisablePasswordExpiration"))
						return;

					policies.Add("DisablePasswordExpiration");

					obj.PasswordPolicies = policies.Join(",");
				}

				// Un-setting flag
				if ((((int)value & (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0)
					&& !string.IsNullOrEmpty(currValue))
				{
					string[] policies = currValue.Split(',')
						.Select(p => p.Trim())
						.Where(p => !p.Equals("DisablePasswordExpiration", StringComparison.OrdinalIgnoreCase))
						.ToArray();

					obj.PasswordPolicies = policies.Length == 0
						? "None"
						: policies.Join(",");
				}
			}

			/// <summary>
			/// Tokens are trimmed and compared case-insensitively, so "None,
			/// disablepasswordexpiration" counts as present.
			/// </summary>
			private static bool HasDisablePasswordExpiration(string policies)
			{
				if (string.IsNullOrEmpty(policies))
					return false;

				return policies.Split(',')
					.Any(policy => StringComparer.OrdinalIgnoreCase
						.Equals("DisablePasswordExpiration", policy.Trim()));
			}
		}

		private class PasswordProfilePropertyInfo
			: UserAccountControlRelatedPropertyInfo
		{
			// Flag marking that the password must be changed at next sign-in
			private const ADS_USER_FLAG_ENUM MustChangePasswordFlag = (ADS_USER_FLAG_ENUM)int.MinValue;

			/// <summary>
			/// Besides userAccountControl, this mapping also receives writes to unicodePwd, which
			/// go into PasswordProfile.Password.
			/// </summary>
			public override IList<string> BackendPropertyNames
			{
				get
				{
					return new[]
						{
							AttributeNames.UserAccountControl,
							"unicodePwd"
						};
				}
			}

			protected override string AzureADPropertyName
			{
				get { return AzureADExtensions.ExtractPropertyName<User>(u => u.PasswordProfile); }
			}

			/// <summary>
			/// Only the userAccountControl path needs the current value. A password write replaces
			/// the password without reading anything.
			/// </summary>
			public override bool IsCurrentValueRequiredForModification(string adsiPropertyName)
			{
				// Retrieving current value here for the must-change-password flag
				return AttributeNames.UserAccountControl
					.Equals(adsiPropertyName, StringComparison.OrdinalIgnoreCase);
			}

			protected override void CopyToBackendObject(User obj,
				IList<string> relativePaths, IAdmObject backendObj)
			{
				// A null PasswordProfile or a null ForceChangePasswordNextSignIn counts as false,
				// which clears the must-change bit.
				bool? value = obj.PasswordProfile?.ForceChangePasswordNextSignIn;

				SetFlagValue(value.GetValueOrDefault(),
					MustChangePasswordFlag, backendObj);
			}

			public override void CopyToDeletedBackendObject(User obj,
				IAdmObject backendObj, bool initialSync)
			{
				if (!initialSync)
					return;

				SetFlagValue(false, MustChangePasswordFlag, backendObj);
			}

			public override void SetAdsiValue(User obj, string adsiPropertyName,
				IReadOnlyCollection<object> values)
			{
				// unicodePwd may arrive as a plain string or as a byte array that AdsiConvert
				// decodes. Null or empty input stores a null password.
				if ("unicodePwd".Equals(
					adsiPropertyName, StringComparison.OrdinalIgnoreCase))
				{
					string password = null;

					if (!values.IsNullOrEmpty())
					{
						object val = values.ElementAt(0);

						if (val is string)
							password = (string)val;
						else
							password = AdsiConvert.ConvertPasswordFromUnicodePwd((byte[])val);
					}

					// Creating PasswordProfile if it is null
					obj.PasswordProfile ??= new PasswordProfile();

					obj.PasswordProfile.Password = password;

					return;
				}

				// Any other attribute name goes to the base, which parses the int flags and calls
				// the typed overload below.
				base.SetAdsiValue(obj, adsiPropertyName, values);
			}

			protected override void SetAdsiValue(User obj, ADS_USER_FLAG_ENUM value)
			{
				// The profile is created on demand so that setting only the flag does not fail on
				// a user with no PasswordProfile.
				obj.PasswordProfile ??= new PasswordProfile();

				obj.PasswordProfile.ForceChangePasswordNextSignIn =
					(((int)value & (int)MustChangePasswordFlag) != 0);
			}
		}

		/// <summary>
		/// One Graph complex property, EmployeeOrgData, is exposed as two separate single-valued
		/// backend attributes, division and costCenter.
		/// </summary>
		private class EmployeeOrgDataPropertyInfo
			: SingleAzureADPropertyInfo
		{
			private readonly string divisionAzureADPropName;
			private readonly string costCenterAzureADPropName;

			public EmployeeOrgDataPropertyInfo()
			{
				// The Graph sub-property names are worked out once per instance and compared
				// against the relative paths passed to CopyToBackendObject.
				divisionAzureADPropName = AzureADExtensions
					.ExtractPropertyName<EmployeeOrgData>(d => d.Division);

				costCenterAzureADPropName = AzureADExtensions
					.ExtractPropertyName<EmployeeOrgData>(d => d.CostCenter);
			}

			protected override string AzureADPropertyName
			{
				get { return AzureADExtensions.ExtractPropertyName<User>(u => u.EmployeeOrgData); }
			}

			public override IList<string> BackendPropertyNames
			{
				get
				{
					return new[]
						{
							"division", "costCenter"
						};
				}
			}

			/// <summary>
			/// Composite marks that the one Graph property spans several backend attributes.
			/// </summary>
			public override bool IsComposite
			{
				get { return true; }
			}

			/// <summary>
			/// Always true because append and delete compare against the value already on the User.
			/// </summary>
			public override bool IsCurrentValueRequiredForModification(string adsiPropertyName)
			{
				// Retrieving current value here for Append and Delete operations
				return true;
			}

			protected override void CopyToBackendObject(User obj,
				IList<string> relativePaths, IAdmObject backendObj)
			{
				bool copyDivision = false;
				bool copyCostCenter = false;
				EmployeeOrgData val = obj.EmployeeOrgData;

				// Null relativePaths means the whole object is copied. Otherwise only the paths
				// that match a sub-property name, ignoring case, are copied, and any other paths
				// are ignored.
				if (relativePaths == null)
				{
					copyDivision = true;
					copyCostCenter = true;
				}
				else
				{
					foreach (string path in relativePaths)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(path, divisionAzureADPropName))
							copyDivision = true;
						else if (StringComparer.OrdinalIgnoreCase.Equals(path, costCenterAzureADPropName))
							copyCostCenter = true;
					}
				}

				// A null EmployeeOrgData writes null to the selected attributes, which clears them
				// on the backend.
				if (copyDivision)
					backendObj.Put("division", val?.Division);
				if (copyCostCenter)
					backendObj.Put("costCenter", val?.CostCenter);
			}

			public override void SetAdsiValue(User obj, string adsiPropertyName,
				IReadOnlyCollection<object> values)
			{
				// An empty string is treated like null, so clearing either field stores null. A
				// non-string element fails the cast.
				string val = values.IsNullOrEmpty() ? null : (string)values.ElementAt(0);
				val = val.IsNullOrEmpty() ? null : val;

				if (string.Equals(
					adsiPropertyName, "division", StringComparison.OrdinalIgnoreCase))
				{
					// The container is created only when a known attribute is written. Unknown
					// attribute names raise AdsBadParameter.
					obj.EmployeeOrgData ??= new EmployeeOrgData();
					obj.EmployeeOrgData.Division = val;
				}
				else if (string.Equals(
					adsiPropertyName, "costCenter", StringComparison.OrdinalIgnoreCase))
				{
					obj.EmployeeOrgData ??= new EmployeeOrgData();
					obj.EmployeeOrgData.CostCenter = val;
				}
				else
				{
					throw new ComExceptionBuilder(AdsBadParameter, (Exception)null)
						.CreateException();
				}
			}

			public override bool AppendAdsiValues(User obj,
				string adsiPropertyName, IReadOnlyCollection<object> values)
			{
				if (values.IsNullOrEmpty())
				{
					return false;
				}

				// A single null value is a no-op. Supplying more than one value breaks the
				// single-value rule and raises ErrorSingleValueConstraint.
				if (values.IsNullOrEmpty() || (values.Count == 1 && values.ElementAt(0) == null))
				{
					return false;
				}
				else if (values.Count > 1)
				{
					throw new ComExceptionBuilder(
						ComHresult.FromWin32(ErrorSingleValueConstraint), (Exception)null)
						.CreateException();
				}

				// Appending to an empty field sets it. Appending the same text ignoring case
				// reports no change. A different value raises the constraint error. For example,
				// with current "Sales", "sales" returns false and "HR" throws.
				string currentValue = GetCurrentValue(obj, adsiPropertyName);

				// Setting new value
				if (string.IsNullOrEmpty(currentValue))
				{
					SetAdsiValue(obj, adsiPropertyName, values);
					
					return true;
				}

				// New value == current value. Not changed
				string newValue = values.ElementAt(0) as string;

				if (StringComparer.OrdinalIgnoreCase.Equals(currentValue, newValue))
				{
					return false;
				}

				// Attempt to set multiple different values.
				// Appending of new value is not allowed for single-valued attribute
				throw new ComExceptionBuilder(
					ComHresult.FromWin32(ErrorSingleValueConstraint), (Exception)null)
					.CreateException();
			}

			public override bool DeleteAdsiValues(User obj,
				string adsiPropertyName, IReadOnlyCollection<object> values)
			{
				// The field is cleared only when some supplied string equals the current value
				// ignoring case. Passing null to SetAdsiValue stores null. For example, with
				// current "Sales", deleting "SALES" clears it and returns true, while deleting
				// "HR" returns false.
				if (values.IsNullOrEmpty()
					|| values.Count == 1 && values.ElementAt(0) == null)
				{
					return false;
				}

				string currentValue = GetCurrentValue(obj, adsiPropertyName);

				bool deleted = values.Any(
					v => v is string s && StringComparer.OrdinalIgnoreCase.Equals(s, currentValue));

				if (deleted)
					SetAdsiValue(obj, adsiPropertyName, null);

				return deleted;
			}

			/// <summary>
			/// Reads the stored sub-value for the attribute and treats a missing EmployeeOrgData as
			/// null. Unknown names raise AdsBadParameter.
			/// </summary>
			private static string GetCurrentValue(User obj, string adsiPropertyName)
			{
				if (string.Equals(adsiPropertyName, "division", StringComparison.OrdinalIgnoreCase))
					return obj.EmployeeOrgData?.Division;
				else if (string.Equals(
					adsiPropertyName, "costCenter", StringComparison.OrdinalIgnoreCase))
				{
					return obj.EmployeeOrgData?.CostCenter;
				}
				throw new ComExceptionBuilder(AdsBadParameter, (Exception)null)
					.CreateException();
			}
		}

		/// <summary>
		/// The backend holds one last-logon timestamp, taken as the later of the interactive and
		/// non-interactive sign-in times.
		/// </summary>
		private class SignInActivityPropertyInfo
			: SingleAzureADPropertyInfo
		{
			protected override string AzureADPropertyName
			{
				get { return AzureADExtensions.ExtractPropertyName<User>(u => u.SignInActivity); }
			}

			public override IList<string> BackendPropertyNames
			{
				get
				{
					return new[]
						{
							"adm-AzureLastLogonTimestamp"
						};
				}
			}

			protected override void CopyToBackendObject(User obj, IList<string> relativePaths, IAdmObject backendObj)
			{
				// If SignInActivity is null, the backend attribute is left unchanged rather than
				// cleared.
				if (obj.SignInActivity != null)
				{
					DateTime? maxDate = GetMaxDateTime(
						obj.SignInActivity.LastSignInDateTime?.UtcDateTime,
						obj.SignInActivity.LastNonInteractiveSignInDateTime?.UtcDateTime);

					IADsLargeInteger largeInt = null;

					// When both times are null, the maximum is null and the attribute is written
					// as null.
					if (maxDate.HasValue)
						largeInt = AdsiConvert.ToAdsLargeInteger(maxDate.Value);

					backendObj.Put("adm-AzureLastLogonTimestamp", largeInt);
				}
			}

			public override void SetAdsiValue(User obj,
				string adsiPropertyName, IReadOnlyCollection<object> values)
			{
				// Empty input is ignored. Only a long, converted through AdsiConvert, is accepted,
				// and both Graph timestamps get the same value.
				if (values.IsNullOrEmpty())
					return;

				object val = values.ElementAt(0);

				long data;

				if (val is long l)
					data = l;
				else
				{
					throw new ComExceptionBuilder(AdsBadParameter, (Exception)null)
						.CreateException();
				}
				
				var signInActivity = new DateTimeOffset(AdsiConvert.ToDateTime(data));

				obj.SignInActivity ??= new SignInActivity();

				obj.SignInActivity.LastSignInDateTime = signInActivity;
				obj.SignInActivity.LastNonInteractiveSignInDateTime = signInActivity;
			}

			/// <summary>
			/// The timestamp can only be replaced. Append and delete are rejected with
			/// ErrorIllegalModOperation.
			/// </summary>
			public override bool AppendAdsiValues(User obj, string adsiPropertyName,
				IReadOnlyCollection<object> values)
			{
				throw new ComExceptionBuilder(
					ComHresult.FromWin32(ErrorIllegalModOperation), (Exception)null)
					.CreateException();
			}

			public override bool DeleteAdsiValues(User obj, string adsiPropertyName, 
				IReadOnlyCollection<object> values)
			{
				throw new ComExceptionBuilder(
					ComHresult.FromWin32(ErrorIllegalModOperation), (Exception)null)
					.CreateException();
			}

			/// <summary>
			/// Returns whichever value is present, or the later of two. For example, 10:00 and null
			/// gives 10:00, 10:00 and 12:00 gives 12:00, and two nulls give null.
			/// </summary>
			private static DateTime? GetMaxDateTime(DateTime? date1, DateTime? date2)
			{
				DateTime? result = null;

				if (date1.HasValue && !date2.HasValue)
					result = date1.Value;
				else if (!date1.HasValue && date2.HasValue)
					result = date2.Value;
				else if (date1.HasValue)
					result = date1 > date2 ? date1 : date2;

				return result;
			}
		}

		/// <summary>
		/// Maps Country to co and keeps the related c attribute in step after every copy.
		/// </summary>
		private class CountryPropertyInfo
			: SimpleAzureADPropertyInfo<string>
		{
			public CountryPropertyInfo()
				: base(user => user.Country, "co")
			{
			}

			protected override void CopyToBackendObject(User obj,
				IList<string> relativePaths, IAdmObject backendObj)
			{
				// The old co value is read before the base overwrites it, so SyncCProperty can
				// tell whether the country changed.
				string countryPrevValue = AdsiHelper.GetAttributeValue<string>(backendObj,
					"co", null, false);

				base.CopyToBackendObject(obj, relativePaths, backendObj);

				SyncCProperty(backendObj, countryPrevValue);
			}

			public override void CopyToDeletedBackendObject(User obj,
				IAdmObject backendObj, bool initialSync)
			{
				// As with the other mappings, deleted objects are only reset during the initial
				// sync.
				if (!initialSync)
					return;

				string countryPrevValue = AdsiHelper.GetAttributeValue<string>(backendObj,
					"co", null, false);

				base.CopyToDeletedBackendObject(obj, backendObj, initialSync: true);

				SyncCProperty(backendObj, countryPrevValue);
			}

			/// <summary>
			/// Rules: an empty co clears c. A name that CountryNameResolver recognizes is stored as
			/// its resolved code. A two-character co is copied into c as is. Any other value clears
			/// c only when co differs from its previous value, so an unchanged, unresolved country
			/// keeps the c it already has.
			/// </summary>
			private static void SyncCProperty(IAdmObject backendObj, string countryPrevValue)
			{
				string countryValue = AdsiHelper.GetAttributeValue<string>(
					(IADsPropertyList)(IAdmPropertyList)backendObj, "co", null);

				// Setting "c" if "co" is set
				if (string.IsNullOrEmpty(countryValue))
				{
					backendObj.Put("c", null);
				}
				else if (CountryNameResolver.Instance.TryResolve(countryValue, out string cn))
				{
					backendObj.Put("c", cn);
				}
				else if (countryValue.Length == 2)
				{
					backendObj.Put("c", countryValue);
				}
				else
				{
					// Failed to get country 2-letter alias. Clearing "c" property if "co" changed
					if (!StringComparer.OrdinalIgnoreCase.Equals(countryPrevValue, countryValue))
					{
						backendObj.Put("c", null);
					}
				}
			}
		}

		private class AssignedLicensesPropertyInfo
			: MultiValuedAzureADPropertyInfo<AssignedLicense>
		{
			public AssignedLicensesPropertyInfo()
				: base(user => user.AssignedLicenses,
					"assignedLicenses")
			{
			}

			/// <summary>
			/// Each license is stored on the backend as the XML form of AzureADAssignedLicense,
			/// carrying the SKU and any disabled plan IDs.
			/// </summary>
			protected override object ConvertToAdsiValue(AssignedLicense value)
			{
				var assignedLicense = new AzureADAssignedLicense()
				{
					SkuId = value.SkuId.Value,
					DisabledPlans = value.DisabledPlans?.Select(x => x.Value).ToArray()
				};

				return assignedLicense.ToXml();
			}

			/// <summary>
			/// Reverses the XML encoding. A null DisabledPlans list stays null.
			/// </summary>
			protected override AssignedLicense ConvertToAzureValue(object value)
			{
				AzureADAssignedLicense assignedLicense =
					AzureADAssignedLicense.FromXml((string)value);

				return new AssignedLicense()
				{
					SkuId = assignedLicense.SkuId,
					DisabledPlans = assignedLicense.DisabledPlans?.Select(x => new Guid?(x)).ToList()
				};
			}
		}

		/// <summary>
		/// Used for attributes whose meaning is the opposite of the Graph property, such as a hide
		/// flag against a show flag. Null stays null in both directions.
		/// </summary>
		private class InvertBoolPropertyInfo
			: SimpleAzureADPropertyInfo<bool?>
		{
			public InvertBoolPropertyInfo(Expression<Func<User, bool?>> propertyExpression,
				string backendProperty)
				: base(propertyExpression, backendProperty, false)
			{
			}

			protected override object ConvertToAdsiValue(bool? value)
			{
				if (!value.HasValue)
					return null;

				return !value.Value;
			}

			protected override bool? ConvertToAzureValue(IReadOnlyCollection<object> values)
			{
				object val = values?.FirstOrDefault();

				// A missing or non-bool value maps to null rather than to a default.
				if (!(val is bool isHidden))
					return null;

				return !isHidden;
			}
		}

		private class OnPremisesSecurityIdentifierPropertyInfo
			: OnPremisesSecurityIdentifierPropertyInfoBase
		{
			public OnPremisesSecurityIdentifierPropertyInfo()
				: base(user => user.OnPremisesSecurityIdentifier)
			{
			}

			/// <summary>
			/// An empty SID writes nothing, so any value already on the backend object is kept.
			/// </summary>
			protected override void SetValueToBackendObject(object azureADValue, IAdmObject backendObj)
			{
				if (string.IsNullOrEmpty((string)azureADValue))
					return;

				base.SetValueToBackendObject(azureADValue, backendObj);
			}
		}

		private class OnPremisesImmutableIdPropertyInfo
			: SimpleAzureADPropertyInfo<string>
		{
			public OnPremisesImmutableIdPropertyInfo()
				: base(user => user.OnPremisesImmutableId, "onPremisesImmutableId")
			{
			}

			/// <summary>
			/// An empty immutable ID clears it together with the on-premises SID, domain name and
			/// object GUID attributes, instead of writing only this attribute.
			/// </summary>
			protected override void SetValueToBackendObject(object azureADValue, IAdmObject backendObj)
			{
				if (string.IsNullOrEmpty((string)azureADValue))
				{
					backendObj.Put("onPremisesImmutableId", null);
					backendObj.Put("onPremisesSecurityIdentifier", null);
					backendObj.Put("onPremisesDomainName", null);
					backendObj.Put("onPremisesObjectGuid", null);

					return;
				}

				base.SetValueToBackendObject(azureADValue, backendObj);
			}
		}

		private class UserTypePropertyInfo
			: SimpleAzureADPropertyInfo<string>
		{
			private const int MemberUserType = 0;
			private const int GuestUserType = 1;

			public UserTypePropertyInfo() : base(user => user.UserType, "userType")
			{
			}

			/// <summary>
			/// "Member" and "Guest" (ignoring case) become 0 and 1. Empty or unrecognized strings
			/// become null.
			/// </summary>
			protected override object ConvertToAdsiValue(string value)
			{
				if (string.IsNullOrEmpty(value))
				{
					return null;
				}

				if (StringComparer.OrdinalIgnoreCase.Equals(value, "Member"))
				{
					return MemberUserType;
				}

				if (StringComparer.OrdinalIgnoreCase.Equals(value, "Guest"))
				{
					return GuestUserType;
				}

				return null;
			}

			protected override string ConvertToAzureValue(IReadOnlyCollection<object> values)
			{
				if (values.IsNullOrEmpty())
				{
					return null;
				}

				// The stored value must be an int. Integers other than 0 and 1 map back to null.
				int value = (int)values.First();

				if (value == MemberUserType)
				{
					return "Member";
				}

				if (value == GuestUserType)
				{
					return "Guest";
				}

				return null;
			}
		}

		private class AboutMePropertyInfo
			: SimpleAzureADPropertyInfo<string>
		{
			public AboutMePropertyInfo()
				: base(user => user.AboutMe, "description")
			{
			}

			/// <summary>
			/// Text longer than the schema's upper range for the description attribute is cut to
			/// that length. For example, with an upper range of 1024, a 1500-character value keeps
			/// its first 1024 characters.
			/// </summary>
			protected override object ConvertToAdsiValue(string value)
			{
				int? maxLength = GetCNMaxLength();

				if (maxLength.HasValue && !string.IsNullOrEmpty(value) && value.Length > maxLength)
				{
					return value.Substring(0, maxLength.Value);
				}

				return value;
			}

			/// <summary>
			/// Looks the attribute up in the backend schema on every conversion. Any failure, or a
			/// missing upper range, gives null, which means no truncation.
			/// </summary>
			private int? GetCNMaxLength()
			{
				try
				{
					AttributeType attributeType = ServerInfoFactory.GetBackendServerInfo()
						.DirectorySchema.GetAttributeType(BackendPropertyNames[0]);

					return attributeType.RangeUpper;
				}
				catch (Exception)
				{

				}

				return null;
			}
		}
	}
}
