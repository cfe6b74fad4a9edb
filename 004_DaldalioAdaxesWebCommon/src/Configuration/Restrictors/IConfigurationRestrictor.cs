using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors
{
	/// <summary>
	/// Interface for host configuration restrictor.
	/// </summary>
	public interface IConfigurationRestrictor : IHostApplicationRestrictions
	{
		/// <summary>
		/// Schema restrictor, provides validation whether schema object attributes are allowed or not.
		/// </summary>
		ISchemaConfigurationRestrictor SchemaRestrictor { get; }

		/// <summary>
		/// Get a list of class names that have at least one readable property.
		/// </summary>
		/// <returns>A list of schema class names.</returns>
		string[] GetReadableObjectTypes();
	}
}
