/*
 * Three read-only flags saying which Microsoft 365 account properties may be modified: location,
 * licenses and sign-in status. Each is fixed in the constructor.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
  public class ModifyO365AccountProperties
  {
    private readonly bool location;
    private readonly bool licenses;
    private readonly bool signInStatus;

    public ModifyO365AccountProperties(bool location, bool licenses, bool signInStatus)
    {
      this.location = location;
      this.licenses = licenses;
      this.signInStatus = signInStatus;
    }

    public bool Location
    {
      get { return location; }
    }
    public bool Licenses
    {
      get { return licenses; }
    }
    public bool SignInStatus
    {
      get { return signInStatus; }
    }
  }
}
