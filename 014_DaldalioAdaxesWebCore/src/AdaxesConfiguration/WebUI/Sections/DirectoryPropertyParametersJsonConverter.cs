using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// A polymorphism-aware JSON converter for <see cref="DirectoryPropertiesSectionItemParams"/> and its descendants. 
	/// </summary>
	public class DirectoryPropertyParametersJsonConverter : AbstractClassConverter<DirectoryPropertiesSectionItemParams,
		ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM>
	{

		/// <summary>
		/// Gets the property name used to store object's type id.
		/// </summary>
		protected override string PropertyName
		{
			// JSON property that holds the type id. It must match the ParametersType property name
			// on the params classes.
			get { return "ParametersType"; }
		}

		/// <summary>
		/// Tries to determine the object type for specified type id.
		/// </summary>
		/// <param name="typeId">Object type id.</param>
		/// <returns>Object type, or null if the specified type id is unknown.</returns>
		protected override Type TryDetermineType(ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM typeId)
		{
			// Each case must agree with the ParametersType of the class it returns. GroupManagedBy
			// needs its own case because it derives from the DN class.
			switch (typeId)
			{
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsUnknown:
					return typeof(DirectoryPropertiesSectionItemUnknownParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsAcctOpts:
					return typeof(DirectoryPropertiesSectionItemAccountOptionsParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsBool:
					return typeof(DirectoryPropertiesSectionItemBoolParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsDN:
					return typeof(DirectoryPropertiesSectionItemDNParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsPrimarySecondary:
					return typeof(DirectoryPropertiesSectionItemPrimarySecondaryParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsGroupManagedBy:
					return typeof(DirectoryPropertiesSectionItemGroupManagedByParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsMultiline:
					return typeof(DirectoryPropertiesSectionItemMultilineParams);
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsUnicodePwd:
					return typeof(DirectoryPropertiesSectionItemUnicodePwdParams);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsBinary:
				    return typeof(DirectoryPropertiesSectionItemBinaryParams);
                default:
                    // Ids without a case yield null, and how that is handled is left to
                    // AbstractClassConverter.
                    return null;
            }
		}
	}
}
