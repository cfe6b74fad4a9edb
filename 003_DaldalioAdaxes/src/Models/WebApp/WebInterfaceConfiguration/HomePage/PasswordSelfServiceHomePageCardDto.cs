namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

/// <summary>
/// Adds the disenroll option to the card.
/// </summary>
public class PasswordSelfServiceHomePageCardDto : HomePageCardDto
{
	/// <summary>
	/// Indicates whether or not the ability to disenroll from password self-service should
	/// be disabled on the home page of the Web Interface.
	/// </summary>
	public bool DisableDisenroll { get; set; }
}
