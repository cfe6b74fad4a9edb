/*
 * Holds the editable state of one grid-view operation in the web interface configuration and moves
 * it to and from a DirectoryGridViewOperationElement. A caller assigns ConfigurationObject, then
 * Load copies visibility, the custom display name, per-usage grid overrides and parameters into
 * this object, and Save writes them back, creating the element if none was assigned. IsModified
 * compares the current state with the element. CopyTo copies everything into another instance,
 * making new override objects rather than sharing them.
 */
using Daldalio.Adaxes.Web.Common;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceOperationSettings : WebInterfaceBaseGridViewOperationSettings
	{
		private string name;
		private string displayName;
		private bool overrideDefaultSettings;
		private WebInterfaceOperationType operationType;

		/// <summary>
		/// Keyed by usage, so there is at most one override per usage; during Load a later element
		/// with the same usage replaces an earlier one.
		/// </summary>
		private Dictionary<DirectoryGridViewUsage, WebInterfaceGridViewOperationOverrideSettings> gridViewOverrides;
		/// <summary>
		/// Not filled by Load; entries are added by callers through ObjectTypeOverrides and are
		/// only read by AreDefaultSettingsOverridden and CopyTo.
		/// </summary>
		private Dictionary<string, WebInterfaceObjectTypeOperationOverrideSettings> objectTypeOverrides;

		DirectoryGridViewOperationElement operationElement;

		public WebInterfaceOperationSettings(string configurationType, WebInterfaceOperationType operationType, string name, string displayName)
			: base(configurationType)
		{
			// Normalized once here, so Save writes this normalized form as the element's
			// OperationName.
			this.name = OperationNames.GetNormalizedOperationName(name);
			this.displayName = displayName;
			this.operationType = operationType;
			overrideDefaultSettings = false;

			gridViewOverrides = new Dictionary<DirectoryGridViewUsage, WebInterfaceGridViewOperationOverrideSettings>();
			objectTypeOverrides = new Dictionary<string, WebInterfaceObjectTypeOperationOverrideSettings>();

			Parameters = new WebInterfaceOperationParametersSettings(configurationType);
		}

		public string Name
		{
			get { return name; }
		}

		public string DisplayName
		{
			get { return displayName; }
		}

		public WebInterfaceOperationType OperationType
		{
			get { return operationType; }
		}

		public IDictionary<string, WebInterfaceObjectTypeOperationOverrideSettings> ObjectTypeOverrides
		{
			get { return objectTypeOverrides; }
		}

		public IDictionary<DirectoryGridViewUsage, WebInterfaceGridViewOperationOverrideSettings> GridViewOverrides
		{
			get { return gridViewOverrides; }
		}

		public bool OverrideDefaultSettings
		{
			get { return overrideDefaultSettings; }
			set { overrideDefaultSettings = value; }
		}

		public WebInterfaceOperationParametersSettings Parameters { get; set; }

		/// <summary>
		/// Empty dictionaries give false. Any entry in GridViewOverrides gives true, whatever its
		/// values.
		/// </summary>
		internal bool AreDefaultSettingsOverridden()
		{
			foreach (WebInterfaceObjectTypeOperationOverrideSettings operationOverride in ObjectTypeOverrides.Values)
			{
				if (AreOverrideDefaultSettingsOverriden(operationOverride))
				{
					return true;
				}
			}

			if (GridViewOverrides.Count > 0)
			{
				return true;
			}

			return false;
		}

		private bool AreOverrideDefaultSettingsOverriden(WebInterfaceObjectTypeOperationOverrideSettings operationOverride)
		{
			WebInterfaceObjectTypeAdditionalOperationOverrideSettings additionalOperationOverride
				= operationOverride as WebInterfaceObjectTypeAdditionalOperationOverrideSettings;

			if (additionalOperationOverride != null)
			{
				// For example, if this operation has DisplayInOther true and an enabled additional
				// override has it false, the override still counts as a change.
				return (operationOverride.Enabled == false) ||
					(DisplayInOther != additionalOperationOverride.DisplayInOther);
			}

			return (operationOverride.Enabled == false);
		}

		public override object ConfigurationObject
		{
			get { return operationElement; }
			set
			{
				operationElement = value as DirectoryGridViewOperationElement;
				if (operationElement == null)
				{
					// The extra throw guarantees the setter stops here even if the helper returns.
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectTypeElement));
					throw new InvalidOperationException();
				}

				base.ConfigurationObject = operationElement;
			}
		}

		public override bool IsModified()
		{
			if (operationElement == null)
			{
				// With no element yet, Save would create one, so a disabled state or any grid
				// override already differs from the defaults.
				return gridViewOverrides.Count > 0 || !enabled;
			}
			// When overriding, the stored and current override counts must match. Otherwise any
			// stored override is a change, because Save would clear it.
			if (overrideDefaultSettings)
			{
				if (operationElement.Overrides.Count != gridViewOverrides.Count)
				{
					return true;
				}
			}
			else if (operationElement.Overrides.Count > 0)
			{
				return true;
			}

			WebInterfaceGridViewOperationOverrideSettings settings;
			// Each stored override must have a matching usage here, with DisplayInOther equal to
			// DisplayedInMoreActions and Enabled equal to Visible.
			foreach (DirectoryGridViewOperationOverrideElement setting in operationElement.Overrides)
			{
				if (!gridViewOverrides.TryGetValue(setting.Usage, out settings))
				{
					return true;
				}

				if (settings.DisplayInOther != setting.DisplayedInMoreActions
					|| settings.Enabled != setting.Visible)
				{
					return true;
				}
			}

			if (Parameters != null
				&& Parameters.IsModified())
			{
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(operationElement);
			// The GridView flag is added on every load, whatever type the constructor received.
			operationType |= WebInterfaceOperationType.GridView;
			enabled = operationElement.Visible;
			customDisplayName = ConfigurationResourceHelper.GetResourceString(ConfigurationType, operationElement.CustomDisplayName);
			// Cleared first so a reload drops usages that are no longer in the element.
			gridViewOverrides.Clear();

			WebInterfaceGridViewOperationOverrideSettings settings;
			foreach (DirectoryGridViewOperationOverrideElement operationOverride in operationElement.Overrides)
			{
				settings = new WebInterfaceGridViewOperationOverrideSettings(ConfigurationType);
				settings.ConfigurationObject = operationOverride;
				settings.Load();
				gridViewOverrides[settings.Usage] = settings;
			}

			// If the element has no parameters or the builder returns null, the Parameters object
			// set in the constructor stays.
			UpdateParameters();

			// Recomputed after the overrides are loaded, so an element with any override turns
			// this flag on.
			OverrideDefaultSettings = AreDefaultSettingsOverridden();
		}

		private void UpdateParameters()
		{
			if (operationElement == null)
			{
				return;
			}

			if (operationElement.Parameters == null)
			{
				return;
			}

			WebInterfaceOperationParametersSettings parameters = Builder.Build(operationElement.Parameters, ConfigurationType);

			if (parameters == null)
			{
				return;
			}

			parameters.ConfigurationObject = operationElement.Parameters;
			parameters.Load();

			Parameters = parameters;
		}

		public override void Save()
		{
			if (operationElement == null)
			{
				// OperationName and DisplayedInMoreActions are only set when the element is
				// created; later saves leave them as they are.
				operationElement = new DirectoryGridViewOperationElement();
				operationElement.OperationName = name;
				operationElement.DisplayedInMoreActions = DisplayInOther;

				// Assigned to the base property directly, which skips the cast check in this
				// class's setter.
				base.ConfigurationObject = operationElement;
			}

			operationElement.Visible = enabled;
			ConfigurationResourceHelper.SetResourceString(ConfigurationType, operationElement.CustomDisplayName, customDisplayName);
			Parameters.Save();

			// Rebuilt from scratch on each save. With OverrideDefaultSettings off, the element
			// ends with no overrides even when the dictionary holds entries.
			operationElement.Overrides.Clear();
			if (overrideDefaultSettings)
			{
				foreach (WebInterfaceGridViewOperationOverrideSettings settings in gridViewOverrides.Values)
				{
					settings.Save();
					operationElement.Overrides.Add(settings.ConfigurationObject as DirectoryGridViewOperationOverrideElement);
				}
			}
		}

		public override void CopyTo(object copy)
		{
			// A target of another type is ignored without error.
			WebInterfaceOperationSettings settings = copy as WebInterfaceOperationSettings;
			if (settings == null)
			{
				return;
			}
			settings.name = name;
			settings.displayName = displayName;
			settings.overrideDefaultSettings = overrideDefaultSettings;
			settings.operationType = operationType;
			// Copies into the target's existing Parameters object instead of replacing it.
			this.Parameters.CopyTo(settings.Parameters);


			WebInterfaceGridViewOperationOverrideSettings gridViewOperationSettings;
			foreach (KeyValuePair<DirectoryGridViewUsage, WebInterfaceGridViewOperationOverrideSettings> pair in gridViewOverrides)
			{
				gridViewOperationSettings = new WebInterfaceGridViewOperationOverrideSettings(ConfigurationType);
				pair.Value.CopyTo(gridViewOperationSettings);
				// Entries with the same key are overwritten. Target entries whose keys are absent
				// here are kept.
				settings.gridViewOverrides[pair.Key] = gridViewOperationSettings;
			}

			WebInterfaceObjectTypeOperationOverrideSettings objectTypeOperationSettings;
			foreach (KeyValuePair<string, WebInterfaceObjectTypeOperationOverrideSettings> pair in objectTypeOverrides)
			{
				// Creating the override with the runtime type keeps subtypes such as the
				// additional override, so the DisplayInOther check still applies to the copy. The
				// constructor receives this instance and the key.
				objectTypeOperationSettings = (WebInterfaceObjectTypeOperationOverrideSettings)Activator.CreateInstance(
					pair.Value.GetType(),
					this,
					pair.Key);

				pair.Value.CopyTo(objectTypeOperationSettings);
				settings.objectTypeOverrides[pair.Key] = objectTypeOperationSettings;
			}

			// The base state is copied last, after this class's own fields and dictionaries.
			base.CopyTo(copy);
		}
	}
}
