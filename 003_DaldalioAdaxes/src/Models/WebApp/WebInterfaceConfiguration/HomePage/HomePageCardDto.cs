/*
 * Home page card base; the JsonDerivedType attributes let System.Text.Json round-trip this class
 * and its two subclasses, using each class name as the discriminator.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

[JsonDerivedType(typeof(HomePageCardDto), nameof(HomePageCardDto))]
[JsonDerivedType(typeof(ChangePasswordHomePageCardDto), nameof(ChangePasswordHomePageCardDto))]
[JsonDerivedType(typeof(PasswordSelfServiceHomePageCardDto), nameof(PasswordSelfServiceHomePageCardDto))]
public class HomePageCardDto
{
	public bool Enabled { get; set; }
}
