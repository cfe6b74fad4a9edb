/*
 * Keeps column settings for grid views in two forms: a per-component dictionary of
 * AdmColumnSettings used by the newer interface, and an older flat array of
 * AdmWebUIGridViewColumnSettings. It also keeps a case-insensitive set of available column names.
 * CopySettingsToLegacyParameters rebuilds the flat array from the available names and the
 * per-component settings, so it must run after both are set. After deserialization, tagHash holds
 * an FNV hash of the serialized text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRoot("browsingColumnsSettings", Namespace="http://daldalio.com/adaxes")]
	public class AdmWebUIBrowsingColumnsSettings : AdmWebUIConfigurationSettingsContainer,
		IAdmWebUIBrowsingColumnsSettings, IAdmWebUIBrowsingColumnsSettings2
	{
		/// <summary>
		/// Shared by Columns and ColumnsInternal, so both read and write the same array.
		/// </summary>
		private AdmWebUIGridViewColumnSettings[] columns;
		/// <summary>
		/// Set only in AfterDeserialization and zero before it; identical serialized text gives an
		/// identical hash.
		/// </summary>
		private int tagHash;

		[Obsolete(
			"The property should not be used anymore. Use properties of the " +
			"IAdmWebUIBrowsingColumnsSettings2 interface instead."
		)]
		[XmlIgnore]
		public IAdmWebUIGridViewColumnSettings[] Columns
		{
			get
			{
				if (columns == null)
				{
					return new IAdmWebUIGridViewColumnSettings[0];
				}
				return columns.Cast<IAdmWebUIGridViewColumnSettings>().ToArray();
			}
			set
			{
				if (value == null)
				{
					columns = null;
				}
				else
				{
					// Null items are dropped. An item that is not an
					// AdmWebUIGridViewColumnSettings makes Cast throw InvalidCastException when
					// ToArray enumerates it.
					columns = value.Where(item => item != null).Cast<AdmWebUIGridViewColumnSettings>().ToArray();
				}
			}
		}

		public int GetTagHash()
		{
			return tagHash;
		}

		[XmlArray("availableColumns", Namespace="http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Namespace="http://daldalio.com/adaxes")]
		public string[] AvailableColumns
		{
			get
			{
				// The order of the returned names follows HashSet enumeration, not the order in
				// which they were set.
				return availableColumns.ToArray();
			}
			set
			{
				availableColumns.Clear();
				if (value != null && value.Length > 0)
				{
					// Names that differ only in case collapse to the first one, e.g. {"name",
					// "Name"} keeps "name".
					availableColumns.UnionWith(value);
				}
			}
		}
		private HashSet<string> availableColumns = new HashSet<string>(
			StringComparer.OrdinalIgnoreCase
		);

		/// <summary>
		/// Returns null when no settings are stored for the component; otherwise returns a new
		/// AdmColumnSettings built from the stored one.
		/// </summary>
		public IAdmColumnSettings GetSettingsFor(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM componentArg)
		{
			AdmColumnSettings settings;
			if (!componentColumnSettings.TryGetValue(componentArg, out settings))
			{
				return null;
			}
			return new AdmColumnSettings(settings);
		}

		public void SetSettingsFor(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM componentArg,
			IAdmColumnSettings settingsArg)
		{
			// UNKNOWN is rejected as a key. A null settingsArg removes the component's entry
			// instead of storing null.
			if (componentArg == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_UNKNOWN)
			{
				throw new ArgumentOutOfRangeException("componentArg");
			}
			if (settingsArg == null)
			{
				componentColumnSettings.Remove(componentArg);
				return;
			}

			componentColumnSettings[componentArg] = new AdmColumnSettings(settingsArg);
		}

		/// <summary>
		/// Has an empty body and changes no state.
		/// </summary>
		public void PingIAdmWebUIBrowsingColumnsSettings2()
		{
		}

		[XmlElement("columns", Namespace="http://daldalio.com/adaxes")]
		public AdmWebUIGridViewColumnSettings[] ColumnsInternal
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}

		/// <summary>
		/// The getter writes each component as its integer value. The setter skips null holders and
		/// holders without settings, keeps only the first holder for a repeated component, and
		/// casts the integer without checking it.
		/// </summary>
		[XmlArray("componentSettings", Namespace="http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Namespace="http://daldalio.com/adaxes")]
		public ComponentColumnSettingsHolder[] ComponentSettingsInternal
		{
			get
			{
				ComponentColumnSettingsHolder[] settings =
					new ComponentColumnSettingsHolder[componentColumnSettings.Count];
				int i = 0;
				foreach (var settingsHolder in componentColumnSettings)
				{
					settings[i] = new ComponentColumnSettingsHolder(
						(int)settingsHolder.Key, settingsHolder.Value
					);
					i++;
				}
				return settings;
			}
			set
			{
				componentColumnSettings.Clear();
				if (value != null)
				{
					foreach (ComponentColumnSettingsHolder settingsHolder in value)
					{
						if (settingsHolder == null || settingsHolder.Settings == null)
						{
							continue;
						}
						ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component =
							(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)settingsHolder.Component;
						if (!componentColumnSettings.ContainsKey(component))
						{
							componentColumnSettings.Add(component, settingsHolder.Settings);
						}
					}
				}
			}
		}

		/// <summary>
		/// Example: available columns {"name", "mail"}, and component A lists ["mail", "phone"].
		/// Then "mail" gets a customization (A, 0), "phone" is skipped because it is not available,
		/// and "name" gets none. The index i is the column's position within that component's list.
		/// </summary>
		public void CopySettingsToLegacyParameters()
		{
			Dictionary<string, AdmWebUIGridViewColumnSettings> legacyColumnSettings =
				new Dictionary<string, AdmWebUIGridViewColumnSettings>(StringComparer.OrdinalIgnoreCase);
			foreach (string columnName in availableColumns)
			{
				// Add cannot hit a duplicate key, because availableColumns already uses the same
				// case-insensitive comparer.
				legacyColumnSettings.Add(
					columnName, new AdmWebUIGridViewColumnSettings(columnName)
				);
			}
			foreach (var settingsPair in componentColumnSettings)
			{
				if (settingsPair.Value.Columns == null || settingsPair.Value.Columns.Length == 0)
				{
					continue;
				}
				for (int i = 0; i < settingsPair.Value.Columns.Length; i++)
				{
					string columnName = settingsPair.Value.Columns[i];
					AdmWebUIGridViewColumnSettings legacySettings;
					// Null column names, and names not in availableColumns, are ignored; the
					// lookup ignores case.
					if (columnName == null || !legacyColumnSettings.TryGetValue(columnName, out legacySettings))
					{
						continue;
					}
					var defaultVisibilities = new List<IAdmWebUIGridViewColumnVisibilityCustomization>(
						legacySettings.DefaultVisibilityCustomizations
					);
					defaultVisibilities.Add(
						new AdmWebUIGridViewColumnVisibilityCustomization(settingsPair.Key, i)
					);
					legacySettings.DefaultVisibilityCustomizations = defaultVisibilities.ToArray();
				}
			}
			// Replaces the legacy array completely, discarding any columns set earlier through
			// Columns or ColumnsInternal.
			columns = legacyColumnSettings.Values.ToArray();
		}

		private Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, AdmColumnSettings> componentColumnSettings =
			new Dictionary<ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM, AdmColumnSettings>();

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			base.AfterDeserialization(context);

			// The hash is computed from the raw serialized text supplied by the context.
			tagHash = Fnv32.GetHash(context.SerializedValue);
		}
	}
}
