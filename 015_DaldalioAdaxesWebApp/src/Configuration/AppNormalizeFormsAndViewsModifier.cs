/*
 * Extends forms-and-views normalization, built with the ExtendedGroups option, so that every
 * object type gets a rename form for both on-premises and Azure objects. The base modifications
 * run first. A form then counts as empty when it is null or has no sections. An empty form is
 * replaced with a default holding one properties section, which lists the naming attribute of the
 * object class.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using System;
using static Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider.NormalizeFormsAndViewsModifierBase;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    /// <summary>
    /// Normalization of WebUI views settings.
    /// </summary>
    public class AppNormalizeFormsAndViewsModifier : NormalizeFormsAndViewsModifier
    {
        public AppNormalizeFormsAndViewsModifier(IAdaxesServiceProvider serviceProvider, ILogger logger)
            : base(NormalizeFormsAndViewsOptions.ExtendedGroups, serviceProvider, logger)
        {
        }

        protected override void ApplyModificationsToObjectType(ObjectTypeConfigurationDto settings, ModifyConfigurationContext context)
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            // The base changes run first, so the emptiness checks below see their result.
            base.ApplyModificationsToObjectType(settings, context);

            // The on-premises and Azure forms are checked and filled independently, each getting
            // its own newly built instance.
            if (IsViewEmpty(settings.RenameForm.OnPrem))
                settings.RenameForm.OnPrem = CreateDefaultRenameForm(settings.ObjectType, context);

            if (IsViewEmpty(settings.RenameForm.Azure))
                settings.RenameForm.Azure = CreateDefaultRenameForm(settings.ObjectType, context);
        }

        /// <summary>
        /// A form with a sections array of length zero counts as empty, the same as one with no
        /// array.
        /// </summary>
        private static bool IsViewEmpty(DirectoryObjectViewSettingsDto settings)
            => settings == null || settings.Sections == null || settings.Sections.Length == 0;

        private DirectoryObjectViewSettingsDto CreateDefaultRenameForm(string objectType, ModifyConfigurationContext context)
        {
            // When the schema has no class for the type, the form falls back to the cn attribute.
            var className = context.Schema.TryGetObjectClass(objectType)?.RdnAttribute.ItemName ?? "cn";
            var dto = new DirectoryObjectViewSettingsDto()
            {
                Sections = new DirectoryObjectViewSectionDtoBase[]
                {
                    new DirectoryPropertiesSectionDto()
                    {
                        // The title is stored as this key string, not as display text.
                        Title = "Configuration.RenameSectionTitle",
                        Items = new DirectoryPropertiesSectionItemDto[]
                        {
                            new DirectoryPropertiesSectionItemDto()
                            {
                                // The form's only item is the naming attribute, so renaming edits
                                // that one property.
                                Name = className
                            }
                        }
                        
                    }
                }
                
            };
            
            return dto;
        }
    }
}
