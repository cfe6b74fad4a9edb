/*
 * Change-password home page card; when these values are not set, PasswordExpirationDays starts at
 * 7 and HighlightDays at 3.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class ChangePasswordHomePageCardDto : HomePageCardDto
{
	public bool DisplayIfPasswordExpires { get; set; }

	public bool Highlight { get; set; }

	public int PasswordExpirationDays { get; set; } = 7;

	public int HighlightDays { get; set; } = 3;
}
