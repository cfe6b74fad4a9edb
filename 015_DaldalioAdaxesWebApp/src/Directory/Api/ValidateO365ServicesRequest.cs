/*
 * Carries a directory object key, an array of Microsoft 365 license modifications and an object
 * type string for a service validation call. Both extra values are set once and returned as
 * stored, with no null checks or validation attributes.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class ValidateO365ServicesRequest
    : DirectoryObjectRequestBase
  {
    private readonly M365LicenseModification[] licenseModifications;
    private readonly string objectType;

    public ValidateO365ServicesRequest(DirectoryObjectKey directoryObject,
      M365LicenseModification[] licenseModifications, string objectType)
      : base(directoryObject)
    {
      this.licenseModifications = licenseModifications;
      this.objectType = objectType;
    }

    public M365LicenseModification[] LicenseModifications
    {
      get { return licenseModifications; }
    }
    public string ObjectType
    {
      get { return objectType; }
    }
  }
}
