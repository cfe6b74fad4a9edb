using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap.Filter
{
	/// <summary>
	/// Provides additional data that is needed to translate the LDAP filter to human-readable text.
	/// </summary>
	public interface IFilterDescriptionContext
	{
		/// <summary>
		/// Gets the object that describes the AD LDS or AD DS schema of the connected server.
		/// </summary>
		INtdsServiceSchema GetNtdsServiceSchema();

		/// <summary>
		/// Returns the display name for the property in the Active Directory Users And Computers console.
		/// </summary>
		/// <param name="propertyName">The name of the property, like <c>ms-DS-Repl-Attribute-Meta-Data</c> that will
		/// be used for generation human readable description.</param>
		/// <param name="objectTypes">The list of object types of the filter that defines the required property.</param>
		/// <returns>The human readable property name.</returns>
		string GetPropertyDisplayName(string propertyName, string[] objectTypes);

		/// <summary>
		/// Get the localization context instance used in Adaxes for the current user.
		/// </summary>
		/// <returns>The localization context instance.</returns>
		LocalizationContext GetLocalizationContext();
	}
}
