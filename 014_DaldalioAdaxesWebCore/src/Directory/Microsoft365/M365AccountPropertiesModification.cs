/*
 * Holds requested changes to a Microsoft 365 account. Unlike the account properties, sign-in
 * blocking is nullable, and an obsolete legacy licenses array remains.
 */
using System;
using Daldalio.Adaxes.Models.Directory;

#nullable disable
namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365
{
  public class M365AccountPropertiesModification
  {
    public string Location { get; set; }

    public M365LicensesValueDto Licenses { get; set; }

    public bool? SignInBlocked { get; set; }

    [Obsolete]
    public M365LicenseModificationLegacy[] LicensesLegacy { get; set; }
  }
}
