using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// A polymorphism-aware JSON converter for <see cref="DirectoryObjectViewSection"/> and it descendants.
	/// </summary>
	public class DirectoryObjectViewSectionJsonConverter : AbstractClassConverter<DirectoryObjectViewSection,
		ADM_WEBUI_SECTION_TYPE_ENUM>
	{

		/// <summary>
		/// Gets the property name used to store object's type id.
		/// </summary>
		protected override string PropertyName
		{
			// JSON property that holds the type id. It must match the SectionType property name,
			// or saved sections cannot be restored as their subtypes.
			get { return "SectionType"; }
		}

		/// <summary>
		/// Tries to determine the object type for specified type id.
		/// </summary>
		/// <param name="typeId">Object type id.</param>
		/// <returns>Object type, or null if the specified type id is unknown.</returns>
		protected override Type TryDetermineType(ADM_WEBUI_SECTION_TYPE_ENUM typeId)
		{
			// Each case must agree with the SectionType each subclass returns. A new section type
			// needs a case here, or it cannot be loaded.
			switch (typeId)
			{
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeUnknown:
					// The unknown id still maps to a concrete class, so it is read into a
					// placeholder rather than failing to load.
					return typeof(UnknownDirectoryObjectViewSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeDirProps:
					return typeof(DirectoryPropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeAdditionalProps:
					return typeof(AdditionalPropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeMemberOf:
					return typeof(MemberOfSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeMembers:
					return typeof(MembersSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeExchProps:
					return typeof(ExchangePropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeO365Props:
					return typeof(O365PropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeChildObjects:
					return typeof(ChildObjectsSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeMembershipType:
					return typeof(MembershipTypeSection);
				default:
					// Any id without a case yields null, and how that is handled is left to
					// AbstractClassConverter.
					return null;
			}
		}
	}
}
