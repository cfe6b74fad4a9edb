/*
 * Works out a user's password expiry status for a details view. It uses pwdLastSet and
 * userAccountControl, plus maxPwdAge from the user's domain. DataBindChildren reads the two user
 * attributes and falls back to defaults when either is absent. It then picks one status: never
 * expires, must be changed, expires in N days, already expired, or N/A when a directory call fails
 * with a COM error. The chosen text goes into a single label.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
  /// <summary>
  /// Represents password expire property viewer used in details view.
  /// </summary>
  public class PasswordExpirePropertyViewer : PropertyViewer
  {
    /// <exclude/>
    public override void AddRequredPropertyNames(Directory.UniqueItemCollection<string> propertyNames)
    {
      if (propertyNames == null)
      {
        throw new ArgumentNullException("propertyNames");
      }

      // DataBindChildren needs both attributes, so both must be fetched.
      propertyNames.Add("pwdLastSet");
      propertyNames.Add("userAccountControl");
    }

    /// <exclude/>
    protected override void DataBindChildren()
    {
      PropertyDisplayName = ManageDirectoryStrings.PasswordExpires;
      PropertyValuesCell.Controls.Clear();

      IADsLargeInteger pwdLastSet;
      object[] values = GetPropertyValues("pwdLastSet");
      if (values != null && values.Length > 0)
      {
        pwdLastSet = (IADsLargeInteger)values[0];
      }
      else
      {
        // A missing value is replaced by a new AdsLargeInteger, so HighPart and LowPart can still
        // be read below.
        pwdLastSet = new AdsLargeInteger();
      }

      ADS_USER_FLAG_ENUM efUserAccoutnControl;
      values = GetPropertyValues("userAccountControl");
      if (values != null && values.Length > 0)
      {
        efUserAccoutnControl = (ADS_USER_FLAG_ENUM)values[0];
      }
      else
      {
        // Missing flags count as no flags set, so the code goes on to the pwdLastSet and domain
        // checks.
        efUserAccoutnControl = (ADS_USER_FLAG_ENUM)0;
      }

      string statusString;
      // This flag overrides everything else, and no domain lookup is made.
      if ((efUserAccoutnControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
      {
        statusString = ManageDirectoryStrings.NeverExpires;
      }
      else
      {
        // A pwdLastSet of zero marks a password that must be changed at next logon, so there is no
        // expiry date to compute.
        if (pwdLastSet.HighPart == 0 && pwdLastSet.LowPart == 0)
        {
          statusString = ManageDirectoryStrings.NoExpiryMustBeChanged;
        }
        else
        {
          try
          {
            // The object's domain is resolved through ManagedDomainCache to get its default naming
            // context. The domain object is then bound with the current user's credentials so that
            // maxPwdAge can be read.
            string objectDomain = ParentDetailsView.ValueViewContext.ObjectDomain;
            ExecutionContext context = ExecutionContext.Create(Context);
            ManagedDomainCache domainCache = new ManagedDomainCache(context.NearestService);
            ManagedDomain domain = domainCache.GetDomain(objectDomain);
            IAdmTop domainTop = AdmObjectFactory.GetObject<IAdmTop>(new Adsi.AdsPath(objectDomain, domain.DefaultNamingContext), context.CurrentUser.Identity.Credential, 0);

            var maxPwdAge = (IADsLargeInteger)((IADs)domainTop).Get("maxPwdAge");

            DateTime lastSet = AdsiConvert.ToDateTime(pwdLastSet);
            // maxPwdAge is stored as a negative tick count, so Math.Abs turns it into a positive
            // span. For example, -36288000000000 gives 42 days. The minimum value, which has no
            // positive counterpart, means the domain policy lets passwords never expire.
            long maxPwdAgeValue = AdsLargeInteger.ToInt64(maxPwdAge);
            TimeSpan age = new TimeSpan(maxPwdAgeValue == Int64.MinValue ? 0 : Math.Abs(maxPwdAgeValue));

            // The expiry time is the last set time plus the maximum age. For example, a password
            // set on day 0 with a 42-day maximum expires on day 42.
            DateTime expireTime = lastSet.Add(age);
            DateTime now = DateTime.Now;
            // In the MinValue case the age was set to zero, so expireTime is not used and the
            // status is never expires.
            if (maxPwdAgeValue == Int64.MinValue)
            {
              statusString = ManageDirectoryStrings.NeverExpires;
            }
            else if (expireTime > now)
            {
              TimeSpan expireAt = expireTime.Subtract(now);
              // Days counts whole days only. With 1 day 20 hours left, Days is 1 and the singular
              // template is used. With under 24 hours left, Days is 0 and the plural template gets
              // 0.
              if (expireAt.Days == 1)
              {
                statusString = string.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.ExpiresInDayTemplate, expireTime);
              }
              else
              {
                statusString = string.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.ExpiresInDaysTemplate, expireAt.Days, expireTime);
              }
            }
            else
            {
              // An expiry time equal to the current time also counts as expired.
              statusString = ManageDirectoryStrings.AlreadyExpired;
            }
          }
          catch (COMException)
          {
            // A COMException from the domain bind or from reading maxPwdAge shows N/A and does not
            // fail the page. Other exceptions are not caught.
            statusString = Strings.NA;
          }
        }
      }

      // finally
      Label lbl = new Label();
      lbl.Text = statusString;
      // The label is added whichever branch chose the status.
      PropertyValuesCell.Controls.Add(lbl);
    }

  }
}
