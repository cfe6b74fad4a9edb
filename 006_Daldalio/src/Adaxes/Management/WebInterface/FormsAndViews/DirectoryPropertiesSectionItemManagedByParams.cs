/*
 * Extends the directory-object item with owner-type and manager-membership options and converts
 * them to and from their own DTO type. ToDto resolves roots, criteria and columns in the same way
 * as the base class and adds the two extra values. FromDto clears the legacy base container before
 * merging criteria and columns. Both values are stored in XML through string or integer wrapper
 * properties.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	[XmlType(Namespace = "http://daldalio.com/adaxes")]
	public class DirectoryPropertiesSectionItemManagedByParams : DirectoryPropertiesSectionItemDNParams
	{
		public DirectoryPropertiesSectionItemManagedByParams()
		{
			
		}

		/// <summary>
		/// Leaves every other setting at its default, with owner types set to Primary.
		/// </summary>
		public DirectoryPropertiesSectionItemManagedByParams(bool hideManagerCanUpdateMembership)
		{
			HideManagerCanUpdateMembership = hideManagerCanUpdateMembership;
		}
		
		/// <summary>
		/// Defaults to Primary unless XML or a DTO sets it.
		/// </summary>
		private Models.WebApp.WebInterfaceConfiguration.FormsAndViews.ManagedByParamsOwnersTypes ownersTypes = 
			Models.WebApp.WebInterfaceConfiguration.FormsAndViews.ManagedByParamsOwnersTypes.Primary;
		
		private bool? hideManagerCanUpdateMembership;
		
		#region Public members

		[XmlIgnore]
		public Models.WebApp.WebInterfaceConfiguration.FormsAndViews.ManagedByParamsOwnersTypes OwnersTypes
		{
			get { return ownersTypes; }
			set { ownersTypes = value; }
		}

		/// <summary>
		/// Stored in XML as the integer value of the enum; on read, the number is cast back to the
		/// enum.
		/// </summary>
		[XmlAttribute("ownersTypes")]
		public int OwnersTypesInternal
		{
			get { return (int) ownersTypes; }
			set { ownersTypes = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.ManagedByParamsOwnersTypes) value; }
		}

		[XmlIgnore]
		public bool? HideManagerCanUpdateMembership
		{
			get { return hideManagerCanUpdateMembership; }
			set { hideManagerCanUpdateMembership = value; }
		}

		[XmlAttribute("hideManagerCanUpdateMembership")]
		public string HideManagerCanUpdateMembershipInternal
		{
			// Null leaves the attribute out; otherwise it is written as True or False, which
			// bool.TryParse reads back because TryParse ignores case.
			get { return hideManagerCanUpdateMembership?.ToString(CultureInfo.InvariantCulture); }
			set
			{
				// A missing, empty or unparsable attribute, for example yes, all mean the option
				// is unset, and the value becomes null rather than false.
				if (String.IsNullOrEmpty(value) || !bool.TryParse(value, out bool boolValue))
				{
					hideManagerCanUpdateMembership = null;
					return; 
				}
				hideManagerCanUpdateMembership = boolValue;
			}
		}

		public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.ManagedBy; }
		}

		public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(
			WebInterfaceConvertToDtoOptions options)
		{
			Models.WebApp.WebInterfaceConfiguration.Common.DirectoryRootDto[] roots = null;
			// Example: a legacy base container plus any RootContainers gives a DTO with one root,
			// which wraps the base container.
			if (BaseContainer != null)
			{
				Models.WebApp.WebInterfaceConfiguration.Common.DirectoryRootDto root =
					new Models.WebApp.WebInterfaceConfiguration.Common.DirectoryRootDto
					{
						Container = BaseContainer.ToDto(),
					};
				roots = new[] {root};
			}
			else
			{
				roots = DirectoryRoot.ToDto(RootContainers, options);
			}

			var dirItem = new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemManagedByParamsDto
			{
				RootContainersEnabled = RootContainersEnabled,
				RootContainers = roots,
				CriteriaSettings = CriteriaSettingsToDto(),
				ColumnsSettings = (ColumnsCustomization ?? new ColumnSettingsCustomization()).ToDto(),
				OwnersTypes = OwnersTypes,
				HideManagerCanUpdateMembership = HideManagerCanUpdateMembership,
			};
			return dirItem;
		}

		/// <summary>
		/// Like the base class, this clears the legacy base container, so the root containers from
		/// the DTO apply in ToDto after a DTO update.
		/// </summary>
		public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto)
		{
			// The cast throws InvalidCastException if the caller passes a DTO of another item
			// type.
			var dnItem = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemManagedByParamsDto) dto;
			RootContainersEnabled = dnItem.RootContainersEnabled;
			RootContainers = DirectoryRoot.FromDto(dnItem.RootContainers);
			BaseContainer = null;
			OwnersTypes = dnItem.OwnersTypes;
			HideManagerCanUpdateMembership = dnItem.HideManagerCanUpdateMembership;

			// Null criteria or column DTOs keep the current objects; non-null ones update the
			// existing objects in place, creating them first if needed.
			if (dnItem.CriteriaSettings != null)
			{
				if (CriteriaSettings == null)
				{
					CriteriaSettings = new CriteriaSettings();
				}
				CriteriaSettings.FromDto(dnItem.CriteriaSettings);
			}

			if (dnItem.ColumnsSettings != null)
			{
				if (ColumnsCustomization == null)
				{
					ColumnsCustomization = new ColumnSettingsCustomization();
				}
				ColumnsCustomization?.FromDto(dnItem.ColumnsSettings);
			}
		}
		#endregion
	}
}
