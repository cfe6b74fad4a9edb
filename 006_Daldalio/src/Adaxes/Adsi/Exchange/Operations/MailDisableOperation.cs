/*
 * Describes the action of removing mail recipient information from a user or contact. It refuses,
 * at construction, any recipient whose Exchange organization is Exchange Online.
 */
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using ComHresult = Daldalio.Adaxes.Interop.ComHresult;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
  /// <summary>
  /// Modifies user and contact account, removing mail recipient information.
  /// </summary>
	internal class MailDisableOperation: TargetObjectExchangeOperation
	{
    #region Construction

    public MailDisableOperation(IAdmObject targetObject):
      base(targetObject)
    {
      // Runs after the base constructor has resolved RecipientInfo, so a failed recipient lookup
      // throws before this check is reached. On-premises recipients pass.
      ThrowIfOrganizationIsExchangeOnline(RecipientInfo.Organization);
    }

    #endregion

    #region Public members

    public override string ToString()
    {
      return string.Format(CultureInfo.CurrentCulture,
        ActionNameTemplates.ExchangeMailDisablePresentCapitalized,
        this.BuildTargetObjectDisplayName()
      );
    }

    #endregion
  }
}
