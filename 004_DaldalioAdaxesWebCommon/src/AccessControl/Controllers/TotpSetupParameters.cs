/*
 * Holds what a user needs to enroll a time-based one-time password app: the barcode URL, the user
 * name and the secret key, all set once in the constructor.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
  public class TotpSetupParameters
  {
    private string barcodeUrl;
    private string username;
    private string secretKey;

    public TotpSetupParameters(string barcodeUrl, string username, string secretKey)
    {
      this.barcodeUrl = barcodeUrl;
      this.username = username;
      this.secretKey = secretKey;
    }

    public string BarcodeUrl
    {
      get { return this.barcodeUrl; }
    }

    public string Username
    {
      get { return this.username; }
    }

    public string SecretKey
    {
      get { return this.secretKey; }
    }
  }
}
