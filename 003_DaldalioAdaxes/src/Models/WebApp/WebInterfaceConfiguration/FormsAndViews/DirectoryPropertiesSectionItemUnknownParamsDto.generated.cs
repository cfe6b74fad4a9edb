/*
 * Fallback item parameters that report PropertiesSectionItemType.Unknown and add no fields of
 * their own.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews {
    public class DirectoryPropertiesSectionItemUnknownParamsDto : DirectoryPropertiesSectionItemParamsDto {
        public override PropertiesSectionItemType Type
        {
            get
            {
                return PropertiesSectionItemType.Unknown;
            }
        }
    }
}
