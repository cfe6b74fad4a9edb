namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Defines sections of the <see cref="IDirectoryObjectFormView"/> control.
	/// </summary>
	public enum DirectoryObjectSectionType
	{
		/// <summary>
		/// Specifies the <see cref="IDirectoryObjectAdditionalPropertiesSection"/>
		/// section.
		/// </summary>
		AdditionalPropertiesFormViewSection = 0,

		/// <summary>
		/// Specifies the <see cref="IDirectoryObjectDetailsViewSection"/>
		/// section.
		/// </summary>
		DetailsViewSection = 1,

		/// <summary>
		/// Specifies the <see cref="IDirectoryObjectFormViewPropertiesSection"/>
		/// section.
		/// </summary>
		FormViewPropertiesSection = 2,

		/// <summary>
		/// Specifies the <see cref="IDirectoryObjectGroupMembersSection"/>
		/// section.
		/// </summary>
		GroupMembersSection = 3,

		/// <summary>
		/// Specifies the <see cref="IDirectoryObjectParentGroupsSection"/>
		/// section.
		/// </summary>
		ParentGroupsSection = 4
	}
}
