namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Provides the configuration schema for Additional section.
	/// </summary>
	public class DirectoryObjectAdditionalPropertiesSectionElement : DirectoryObjectFieldsSectionElement
	{
		/// <summary>
		/// Gets the section element tag name.
		/// </summary>
		public override string ElementName
		{
			// Differs from its base only by this tag, which decides which saved sections are read
			// into this type.
			get { return "additionalPropertiesSection"; }
		}
	}
}
