/*
 * Holds the Microsoft 365 license module settings that are saved as XML and exchanged with the web
 * app as a DTO. Private fields back the public properties. The members under Serialization read
 * and write those same fields: the display mode as an integer attribute and the customized SKUs as
 * a raw array element. ToDto copies the settings into a new DTO and builds fresh service DTOs for
 * each customized SKU. FromDto writes DTO values back through the public setters, so the same
 * filtering and copying rules apply in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;

using M365LicenseDisplayMode = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365.M365LicenseDisplayMode;
using M365LicensesSettingsDto = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365.M365LicensesSettingsDto;
using M365SkuSettingsDto = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365.M365SkuSettingsDto;
using M365ServiceSettingsDto = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365.M365ServiceSettingsDto;

namespace Daldalio.Adaxes.Management.WebInterface.Microsoft365
{
    /// <summary>
    /// Stores Microsoft 365 license management module settings.
    /// </summary>
    public class M365LicensesSettings
    {
        #region Properties

        private bool enabled;
        /// <summary>
        /// Gets or sets a value indicating whether Microsoft 365 license management module is enabled or not.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }

        private M365LicenseDisplayMode visibleLicensesFilter;
        /// <summary>
        /// How to interpret <see cref="VisibleLicenses"/>: either only list specified licenses or exclude them.
        /// </summary>
        [XmlIgnore]
        public M365LicenseDisplayMode VisibleLicensesFilter
        {
            get => visibleLicensesFilter;
            set => visibleLicensesFilter = value;
        }

        private string[] visibleLicenses;
        /// <summary>
        /// Gets or sets SkuPartNumbers of licenses that are either allowed to be managed, or denied, depending on <see cref="VisibleLicensesFilter"/>.
        /// </summary>
        [XmlElement("visibleLicense", Namespace = "http://daldalio.com/adaxes")]
        public string[] VisibleLicenses
        {
            // Replaces null with an empty array and caches it, so callers never get null, even
            // after the setter has stored null.
            get => visibleLicenses ?? (visibleLicenses = []);
            // Drops null and empty entries, e.g. ["A", "", null, "B"] is stored as ["A", "B"]; a
            // null value is stored as null and becomes an empty array on the next read.
            set => visibleLicenses = value?.Where(item => !string.IsNullOrEmpty(item)).ToArray();
        }

        /// <summary>
        /// Readonly and initialised to true, so ToDto always takes the branch that converts
        /// customized SKUs.
        /// </summary>
        private readonly bool servicesModificationSupported = true;
        [XmlIgnore]
        public bool ServicesModificationSupported => servicesModificationSupported;

        private bool servicesModificationAllowed;
        /// <summary>
        /// Gets or sets a value indicating whether end users are allowed to change licensed Microsoft 365 services or not.
        /// </summary>
        [XmlAttribute("servicesModificationAllowed")]
        public bool ServicesModificationAllowed
        {
            get => servicesModificationAllowed;
            set => servicesModificationAllowed = value;
        }

        private bool displayLicenseCount;
        /// <summary>
        /// Defines whether to display the count of licenses assigned to the user or not.
        /// </summary>
        [XmlAttribute("displayLicenseCount")]
        public bool DisplayLicenseCount
        {
            get => displayLicenseCount;
            set => displayLicenseCount = value;
        }

        /// <summary>
        /// Shared backing field for both CustomizedSkus and CustomizedSkusInternal; null means
        /// there are no customized SKUs.
        /// </summary>
        private M365SkuSettings[] customizedSkus;
        [XmlIgnore]
        public M365SkuSettings[] CustomizedSkus
        {
            get
            {
                // Returns a new empty array without caching it, so the field stays null until a
                // setter or the serialization getter fills it.
                if (customizedSkus == null)
                {
                    return [];
                }

                // Copies the array so callers can replace or reorder entries without touching the
                // stored settings; the SKU objects themselves are shared, not cloned.
                var result = new M365SkuSettings[customizedSkus.Length];
                for (int i = 0; i < customizedSkus.Length; i++)
                {
                    result[i] = customizedSkus[i];
                }
                return result;
            }
            set
            {
                // A null value clears the field, and the getter then returns an empty array.
                if (value == null)
                {
                    customizedSkus = null;
                    return;
                }

                // Stores a copy, so later changes to the caller's array do not affect the stored
                // settings.
                var result = new M365SkuSettings[value.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = value[i];
                }
                customizedSkus = result;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Exposes the enum to XmlSerializer as its integer value; any integer is cast back without
        /// a range check, so an undefined number survives a round trip.
        /// </summary>
        [XmlAttribute("visibleLicensesFilter")]
        public int VisibleLicensesFilterInternal
        {
            get => (int)visibleLicensesFilter;
            set => visibleLicensesFilter = (M365LicenseDisplayMode)value;
        }

        [XmlElement("customizedSkus", Namespace = "http://daldalio.com/adaxes")]
        public M365SkuSettings[] CustomizedSkusInternal
        {
            // Unlike the public getter, this returns the stored array itself and caches an empty
            // one when the field is null, so the serializer works on the live array.
            get => customizedSkus ?? (customizedSkus = []);
            set => customizedSkus = value;
        }

        #endregion

        #region Methods

        public M365LicensesSettingsDto ToDto(bool displayOnlySpecificFields)
        {
            // Reads through the copying getter, so the loop below works on a snapshot of the SKU
            // list.
            var skus = CustomizedSkus;
            var dtoSkus = new List<M365SkuSettingsDto>(skus.Length);
            if (ServicesModificationSupported)
            {
                foreach (var sku in skus)
                {
                    M365ServiceSettings[] services = sku.Services;
                    // A SKU whose Services is null gets an empty service DTO array rather than
                    // null.
                    var length = services?.Length ?? 0;
                    var dtoServices = new M365ServiceSettingsDto[length];
                    for (var i = 0; i < length; i++)
                    {
                        var position = services?[i];
                        // A null service entry stays null in the DTO array at the same position.
                        dtoServices[i] = position?.ToDto();
                    }

                    var settings = new M365SkuSettingsDto()
                    {
                        SkuPartNumber = sku.SkuPartNumber,
                        Services = dtoServices
                    };
                    dtoSkus.Add(settings);
                }
            }

            return new M365LicensesSettingsDto()
            {
                Enabled = !displayOnlySpecificFields || Enabled,
                VisibleLicensesFilter = VisibleLicensesFilter,
                VisibleLicenses = VisibleLicenses ?? [],
                ServicesModificationAllowed = ServicesModificationAllowed,
                DisplayLicenseCount = DisplayLicenseCount,
                CustomizedSkus = dtoSkus.ToArray()
            };
        }

        public void FromDto(M365LicensesSettingsDto dto)
        {
            // Every value goes through the public setters, so VisibleLicenses is stripped of empty
            // entries here as well.
            Enabled = dto.Enabled;
            VisibleLicensesFilter = dto.VisibleLicensesFilter;
            VisibleLicenses = dto.VisibleLicenses;
            ServicesModificationAllowed = dto.ServicesModificationAllowed;
            DisplayLicenseCount = dto.DisplayLicenseCount;
            // When the DTO carries no SKU array, the current customized SKUs are kept unchanged.
            if (dto.CustomizedSkus != null)
            {
                var skus = new List<M365SkuSettings>(dto.CustomizedSkus.Length);
                foreach (var sku in dto.CustomizedSkus)
                {
                    // New service settings objects are built from the DTO values instead of
                    // reusing DTO instances.
                    var services = new List<M365ServiceSettings>(sku.Services.Length);
                    foreach (var service in sku.Services)
                    {
                        services.Add(new M365ServiceSettings
                        {
                            ServiceName = service.ServiceName,
                            DefaultState = service.DefaultState,
                            Visible = service.Visible
                        });
                    }

                    var settings = new M365SkuSettings()
                    {
                        SkuPartNumber = sku.SkuPartNumber,
                        Services = services.ToArray()
                    };
                    skus.Add(settings);
                }
                // An empty DTO array clears the customized SKUs to null, which reads back as an
                // empty array.
                CustomizedSkus = skus.Count > 0 ? skus.ToArray() : null;
            }
        }

        #endregion
    }
}
