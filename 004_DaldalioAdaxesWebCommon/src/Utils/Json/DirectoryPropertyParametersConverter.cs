/*
 * Resolves the parameters object of a directory properties section item to one of eight concrete
 * parameter classes, keyed by its "ParametersType" property. The base converter reads that value,
 * calls TryDetermineType and deserializes the rest of the object as the chosen class.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class DirectoryPropertyParametersConverter :
		AbstractClassConverter<DirectoryPropertiesSectionItemParams, ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM>
	{
		protected override String PropertyName
		{
			get { return "ParametersType"; }
		}

		protected override Type TryDetermineType(ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM typeId)
		{
			switch (typeId)
			{
				// As in the section converter, the UNKNOWN member maps to a class, so a request
				// carrying it is accepted rather than rejected.
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_UNKNOWN:
					return typeof (DirectoryPropertiesSectionItemUnknownParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ACCOUNT_OPTIONS:
					return typeof (DirectoryPropertiesSectionItemAccountOptionsParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BOOL:
					return typeof (DirectoryPropertiesSectionItemBoolParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_DN:
					return typeof (DirectoryPropertiesSectionItemDNParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_PRIMARYSECONDARY:
					return typeof (DirectoryPropertiesSectionItemPrimarySecondaryParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_GROUPMANAGEDBY:
					return typeof (DirectoryPropertiesSectionItemGroupManagedByParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_MULTILINE:
					return typeof (DirectoryPropertiesSectionItemMultilineParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADSI_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_UNICODEPWD:
					return typeof (DirectoryPropertiesSectionItemUnicodePwdParams);
				// Enum values with no case return null, which the base class turns into a
				// BadRequest error that names the value, the property and the JSON line and
				// position.
				default:
					return null;
			}
		}
	}
}
