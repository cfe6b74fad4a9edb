using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// Contains settings for requiring or setting on all password options on reset password actions.
  /// </summary>
  [Serializable]
  public class AdmWebUIAllPasswordOptions : IAdmWebUIAllPasswordOptions
  {
    /// <summary>
    /// Gets or sets a value indicating whether the password options will be shown.
    /// </summary>
    [XmlAttribute("isVisible")]
    public bool IsVisible
    {
      get { return isVisible; }
      set { isVisible = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the password options will be changeable.
    /// </summary>
    [XmlAttribute("isReadOnly")]
    public bool IsReadOnly
    {
      // Independent of IsVisible; both attributes are stored and neither forces the other.
      get { return isReadOnly; }
      set { isReadOnly = value; }
    }

    /// <summary>
    /// Gets or sets the default value for the "must change on next logon" option.
    /// </summary>
    [XmlAttribute("mustChangePasswordAtNextLogonDefaultValue")]
    public bool MustChangePasswordAtNextLogonDefaultValue
    {
      get { return mustChangePasswordAtNextLogonDefaultValue; }
      set { mustChangePasswordAtNextLogonDefaultValue = value; }
    }

    /// <summary>
    /// Gets or sets the default value for the "cannot change password" option.
    /// </summary>
    [XmlAttribute("cannotChangePasswordDefaultValue")]
    public bool CannotChangePasswordDefaultValue
    {
      get { return cannotChangePasswordDefaultValue; }
      set { cannotChangePasswordDefaultValue = value; }
    }

    /// <summary>
    /// Gets or sets the default value for the "password never expires" option.
    /// </summary>
    [XmlAttribute("passwordNeverExpiresDefaultValue")]
    public bool PasswordNeverExpiresDefaultValue
    {
      get { return passwordNeverExpiresDefaultValue; }
      set { passwordNeverExpiresDefaultValue = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the account options are obtained from the user account when a change/set/reset password is done for a single user.
    /// </summary>
    [XmlAttribute("loadAccountOptionsForSingleUser")]
    public bool LoadAccountOptionsForSingleUser
    {
      // When true, the three *DefaultValue properties apply only where options are not loaded from
      // one user's account.
      get { return loadAccountOptionsForSingleUser; }
      set { loadAccountOptionsForSingleUser = value; }
    }

    /// <summary>
    /// With no constructors, every option starts false, so the options are hidden and the defaults
    /// are cleared until the configuration sets them.
    /// </summary>
    private bool isVisible;
    private bool isReadOnly;
    private bool mustChangePasswordAtNextLogonDefaultValue;
    private bool cannotChangePasswordDefaultValue;
    private bool passwordNeverExpiresDefaultValue;
    private bool loadAccountOptionsForSingleUser;
  }
}
