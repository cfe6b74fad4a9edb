namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn
{
	/// <summary>
	/// Material equivalent to Adaxes SDK WI_REDIRECTIONTYPE_ENUM
	/// </summary>
	public enum WebInterfaceRedirectionType
	{
		Manual = 0,
		Automatic,
		None
	}
}
