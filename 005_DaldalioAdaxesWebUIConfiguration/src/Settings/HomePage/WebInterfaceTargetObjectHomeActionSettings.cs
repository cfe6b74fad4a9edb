using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceTargetObjectHomeActionSettings : WebInterfaceHomeActionSettings
	{
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="WebInterfaceTargetObjectHomeActionSettings"/> class. 
		/// </summary>
		/// <param name="configurationType">Type of the configuration</param>
		public WebInterfaceTargetObjectHomeActionSettings(string configurationType)
			: base(configurationType)
		{
			// Created up front so the overrides can always hand it its element.
			selectionSettings = new WebInterfaceTargetObjectSelectionInfoSettings(configurationType);
		}

		/// <summary>
		/// Gets the target object selection settings.
		/// </summary>
		/// <value>the target object selection info settings.</value>
		public WebInterfaceTargetObjectSelectionInfoSettings TargetObjectSelectionSettings
		{
			get { return selectionSettings; }
		}

		private TargetObjectHomeActionElement targetObjectActionElement;
		private WebInterfaceTargetObjectSelectionInfoSettings selectionSettings;

		public override object ConfigurationObject
		{
			get { return targetObjectActionElement; }
			set
			{
				targetObjectActionElement = value as TargetObjectHomeActionElement;
				if (targetObjectActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(TargetObjectHomeActionElement));
					// Returns without binding if the helper did not throw, leaving the base and
					// selection unchanged.
					return;
				}

				// Binds the selection settings before the base, so both use the same element.
				selectionSettings.ConfigurationObject = targetObjectActionElement.TargetObjectSelectionInfo;
				base.ConfigurationObject = value;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				var instance = value as TargetObjectHomeActionElement;
				if (instance == null)
				{
					// No return follows, so a value of any other type reaches the next line as
					// null.
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(TargetObjectHomeActionElement));
				}
				selectionSettings.DefaultConfigurationObject = instance.TargetObjectSelectionInfo;
				base.DefaultConfigurationObject = value;
			}
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns><c>true</c> if this instance is modified; otherwise, <c>false</c>.</returns>
		public override bool IsModified()
		{
			if (targetObjectActionElement == null)
			{
				return true;
			}
			// Short-circuits: when the selection has changed, the base is not compared.
			return selectionSettings.IsModified() || base.IsModified();
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(targetObjectActionElement);
			// Selection settings are loaded before the base action values; Save keeps the same
			// order.
			selectionSettings.Load();
			base.Load();
		}

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(targetObjectActionElement);
			selectionSettings.Save();
			base.Save();
		}

		public override void CopyTo(object copy)
		{
			var instance = copy as WebInterfaceTargetObjectHomeActionSettings;
			if (instance == null)
			{
				return;
			}

			// The target always has selection settings, since its constructor creates them.
			selectionSettings.CopyTo(instance.TargetObjectSelectionSettings);
			base.CopyTo(copy);
		}
	}
}
