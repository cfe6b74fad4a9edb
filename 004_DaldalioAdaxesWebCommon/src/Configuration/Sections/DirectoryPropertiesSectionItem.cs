/*
 * Pairs a property name with the parameters that shape how that property is shown.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	[System.Serializable]
	public class DirectoryPropertiesSectionItem
	{
		private readonly string name;
		private DirectoryPropertiesSectionItemParams parameters;


		public DirectoryPropertiesSectionItem(string name, DirectoryPropertiesSectionItemParams parameters)
		{
			this.name = name;
			this.parameters = parameters;
		}


		public string Name
		{
			get { return name; }
		}


		public DirectoryPropertiesSectionItemParams Parameters
		{
			get { return parameters; }
			// This setter has no read-only check, so the parameters can be replaced at any time.
			set { parameters = value; }
		}
	}
}
