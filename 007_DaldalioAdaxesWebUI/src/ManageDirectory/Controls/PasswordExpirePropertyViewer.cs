/*
 * Shows when a user's password expires as a single label, built from the pwdLastSet and
 * userAccountControl values that AddRequredPropertyNames asks to have loaded. DataBindChildren
 * first checks account flags and an unset pwdLastSet, and computes a date through
 * ConvertValueToString only when none of those cases apply. The maximum password age comes from
 * the password policy that the service's root DSE reports for this object. When that interface is
 * absent or its ping fails, the domain's maxPwdAge is used instead. TimeSpan.MinValue is the
 * sentinel both age readers share for an age that never expires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using AdsiConvert = Daldalio.Adaxes.Adsi.Utils.AdsiConvert;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Viewer for the "pwdLastSet" property of a user. Previously, this
	/// property could be viewed with the use of <see cref="SmartPropertyViewer"/>.
	/// However, since the appearance of fine-grained password policies (with respective
	/// settings applicable per user), the <see cref="SmartPropertyViewer"/>
	/// has become incorrect.
	/// </summary>
	public class PasswordExpirePropertyViewer : PropertyViewer
	{
		public override void AddRequredPropertyNames(HashSet<string> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}
			// DataBindChildren reads both values, and a missing one is replaced there by a zero
			// default.
			propertyNames.Add("pwdLastSet");
			propertyNames.Add("userAccountControl");
		}

		protected override void DataBindChildren()
		{
			PropertyDisplayName = global::Resources.ManageDirectoryStrings.PasswordExpires;

			PropertyValuesCell.Controls.Clear();
			IADsLargeInteger pwdLastSetValue;
			IList propertyValues = GetPropertyValues("pwdLastSet");
			// Only the first value is used, and a missing or empty list gives a zero large
			// integer, which later selects the must-be-changed text.
			if (propertyValues != null && propertyValues.Count > 0)
			{
				pwdLastSetValue = (IADsLargeInteger)propertyValues[0];
			}
			else
			{
				pwdLastSetValue = new AdsLargeInteger();
			}

			ADS_USER_FLAG_ENUM userFlags;
			propertyValues = GetPropertyValues("userAccountControl");
			if (propertyValues != null && propertyValues.Count > 0)
			{
				userFlags = (ADS_USER_FLAG_ENUM)propertyValues[0];
			}
			else
			{
				// With no flags, none of the flag branches below match, so the result depends on
				// pwdLastSet.
				userFlags = (ADS_USER_FLAG_ENUM)0;
			}

			string labelText;
			// The branches are checked in order, so an account with both the don't-expire and
			// smart-card flags shows the never-expires text.
			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
				== ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
			{
				labelText = global::Resources.ManageDirectoryStrings.NeverExpires;
			}
			else if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED)
				== ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED)
			{
				labelText = global::Resources.ManageDirectoryStrings.NoExpirySmartCardRequired;
			}
			else if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT)
				== ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT)
			{
				labelText = global::Resources.ManageDirectoryStrings.NoExpiryInterdomainTrustAccount;
			}
			else if (pwdLastSetValue.HighPart == 0 && pwdLastSetValue.LowPart == 0)
			{
				labelText = global::Resources.ManageDirectoryStrings.NoExpiryMustBeChanged;
			}
			else
			{
				try
				{
					labelText = ConvertValueToString(pwdLastSetValue);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					labelText = global::Resources.Strings.NA;
				}
			}

			Label label = new Label();
			label.Text = labelText;
			PropertyValuesCell.Controls.Add(label);
		}

		private string ConvertValueToString(IADsLargeInteger pwdLastSetValue)
		{
			TimeSpan pwdMaxAge = GetMaxPwdAge();
			// TimeSpan.MinValue is the sentinel both policy readers return when passwords do not
			// expire.
			if (pwdMaxAge == TimeSpan.MinValue)
			{
				return global::Resources.ManageDirectoryStrings.NeverExpires;
			}

			DateTime lastSet = AdsiConvert.ToDateTime(pwdLastSetValue);
			DateTime expires = lastSet.Add(pwdMaxAge);
			DateTime now = DateTime.Now;
			if (expires > now)
			{
				// not expired yet
				TimeSpan expiresIn = expires.Subtract(now);
				// Days is truncated, so 1 day 23 hours left uses the singular template, and 23
				// hours gives 0 days with the plural one. An expiry equal to now falls through to
				// already expired.
				if (expiresIn.Days == 1)
				{
					return string.Format(System.Globalization.CultureInfo.CurrentCulture,
						global::Resources.ManageDirectoryStrings.ExpiresInDayTemplate, expires);
				}
				return string.Format(System.Globalization.CultureInfo.CurrentCulture,
					global::Resources.ManageDirectoryStrings.ExpiresInDaysTemplate, expiresIn.Days, expires);
			}
			return global::Resources.ManageDirectoryStrings.AlreadyExpired;
		}

		/// <summary>
		/// Gets the TimeSpan corresponding to the MaxPwdAge property of the
		/// default domain policy.
		/// </summary>
		private TimeSpan GetMaxPwdAgeFromDefaultPolicy()
		{
			string domainNetBios = ParentDetailsView.ValueViewContext.ObjectDomain;

			IHttpContext httpContext = HttpContextImpl.GetCurrent(Context);

            ManagedDomainCache managedDomainCache = new ManagedDomainCache(httpContext);
            ManagedDomain managedDomain = managedDomainCache.GetDomain(domainNetBios);

			IAdmTop domain = AdmObjectFactory.GetObject<IAdmTop>(
				new AdsPath(domainNetBios, managedDomain.DefaultNamingContext), httpContext, 0);

			IADsLargeInteger maxPwdAge =
				(IADsLargeInteger)((IADs)domain).Get("maxPwdAge");

			// maxPwdAge is stored as a negative count of 100-nanosecond intervals, the same unit
			// as TimeSpan ticks, so its absolute value is used as ticks: -864000000000 becomes one
			// day.
			long maxPwdAgeValue = AdsLargeInteger.ToInt64(maxPwdAge);
			// Int64.MinValue stands for no maximum age and maps to the never-expires sentinel. It
			// must be handled before Math.Abs, which throws an OverflowException on that value.
			if (maxPwdAgeValue == Int64.MinValue)
			{
				return TimeSpan.MinValue;
			}
			return new TimeSpan(Math.Abs(maxPwdAgeValue));
		}

		private TimeSpan GetMaxPwdAge()
		{
			IAdmTop owner = ParentDetailsView.TargetObject.AdmObject;
			IAdmService service = AdaxesServiceFactory.Instance.
				GetNearestService(HttpContextImpl.GetCurrent(Context));

			IAdmTop rootDse = service.GetBackendRootDse(HttpContextImpl.GetCurrent(Context));
			IAdmPasswordOps passwordOps = rootDse as IAdmPasswordOps;
			// A root DSE without IAdmPasswordOps, or one whose ping throws, falls back to reading
			// the domain's default policy.
			if (passwordOps != null)
			{
				try
				{
					passwordOps.PingIAdmPasswordOps();
				}
				catch (Exception)
				{
					// IAdmPasswordOps is supported, however AdsiEdit 2008/2012
					// is not available. Dig in the currently assigned default domain policy instead
					return GetMaxPwdAgeFromDefaultPolicy();
				}
			}
			else
			{
				return GetMaxPwdAgeFromDefaultPolicy();
			}
           
			// Here the policy is requested for the viewed object itself rather than read from the
			// domain object.
			IAdmPasswordPolicyInfo policyInfo = passwordOps.GetPasswordPolicyInfoForUser(owner);
			int maxPwdAgeSec = policyInfo.MaxPasswordAgeSec;
			// Zero seconds means no maximum age, and any other value is converted as seconds, so
			// 3628800 gives 42 days.
			if (maxPwdAgeSec == 0)
			{
				return TimeSpan.MinValue;
			}
			return new TimeSpan(0, 0, 0, maxPwdAgeSec);
		}
	}
}
