/*
 * Parameters for a password item in a properties section, reporting
 * PropertiesSectionItemType.Password and adding two independent flags.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews {
    public class DirectoryPropertiesSectionItemUnicodePwdParamsDto : DirectoryPropertiesSectionItemParamsDto {
        public override PropertiesSectionItemType Type
        {
            get
            {
                return PropertiesSectionItemType.Password;
            }
        }
        public bool GenerateEnabled { get; set; }
        public bool SpelloutEnabled { get; set; }
    }
}
