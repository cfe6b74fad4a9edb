namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors
{
	/// <summary>
	/// Interface of restrictor that provides a list of allowed schema object attributes.
	/// </summary>
	public interface ISchemaConfigurationRestrictor
	{
		/// <summary>
		/// Checks whether schema property is allowed or not.
		/// </summary>
		/// <param name="propertyName">Name of schema property to check</param>
		/// <returns>A boolean value of <see langword="true"/> if property is allowed, otherwise <see langword="false"/>.</returns>
		bool IsPropertyAllowed(string propertyName);

		/// <summary>
		/// Get a list of allowed schema object attributes.
		/// </summary>
		/// <returns>A list of allowed schema object attributes.</returns>
		string[] GetAllowedProperties();

		/// <summary>
		/// Get a list of schema object types (<c>ad-user</c>, <c>ad-computer</c>) which have at least one allowed property.
		/// </summary>
		/// <returns>A list of allowed schema object types.</returns>
		string[] GetAllowedObjectTypes();

		/// <summary>
		/// Calculates a state hash code of restrictor.
		/// </summary>
		/// <returns>A state hash code represented as <see langword="long"/> integer value.</returns>
		long CalculateStateHash();
	}
}
