using Daldalio.Adaxes.Management.WebInterface;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Contains collection of object type configurations <see cref="ObjectTypeConfiguration"/>. 
	/// </summary>
	public class ObjectTypeConfigurationsCollection : SettingsGenericCollection<
		ObjectTypeConfiguration, ObjectTypeConfiguration>
	{ }
}
