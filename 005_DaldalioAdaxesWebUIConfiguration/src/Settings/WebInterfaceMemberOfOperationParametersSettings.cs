using System;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// The web interface member of operation parameters settings.
	/// </summary>
	internal sealed class WebInterfaceMemberOfOperationParametersSettings : WebInterfaceOperationParametersSettings
	{
		/// <summary>
		/// Kept so that its Parameters child can be handed to the nested settings object.
		/// </summary>
		private DirectoryObjectMemberOfOperationParametersElement configurationObject;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="WebInterfaceMemberOfOperationParametersSettings"/> class. 
		/// </summary>
		/// <param name="configurationType">Type of the configuration</param>
		public WebInterfaceMemberOfOperationParametersSettings(string configurationType) : base(configurationType)
		{
			// Created here so the setter and the Load, Save and IsModified calls always have a
			// target.
			Parameters = new WebInterfaceMemberOfParametersSettings(configurationType);
		}

		internal WebInterfaceMemberOfParametersSettings Parameters { get; set; }

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		/// <value>
		/// The configuration object.
		/// </value>
		public override object ConfigurationObject
		{
			get { return configurationObject; }
			set
			{
				configurationObject = value as DirectoryObjectMemberOfOperationParametersElement;
				if (configurationObject == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectMemberOfOperationParametersElement));
					throw new InvalidOperationException();
				}
				// Keeps the nested settings bound to the child element of whatever element is
				// assigned here.
				Parameters.ConfigurationObject = configurationObject.Parameters;
			}
		}

		/// <summary>
		/// Resets to default.
		/// </summary>
		public override void ResetToDefault()
		{
			// A new default element is made on every reset.
			DefaultConfigurationObject = new DirectoryObjectMemberOfOperationParametersElement();
			base.ResetToDefault();
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is modified; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsModified()
		{
			// Only the nested parameters decide this; the base check is not consulted.
			return Parameters.IsModified();
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		public override void Load()
		{
			Parameters.Load();
		}

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			if (configurationObject == null)
			{
				// Sets the field directly, so the setter is skipped and the nested settings stay
				// bound to their old element until the assignment below.
				configurationObject = new DirectoryObjectMemberOfOperationParametersElement();
				if (configurationObject.Parameters == null)
				{
					configurationObject.Parameters = new DirectoryObjectMemberOfParametersElement();
				}
			}
			// Rebinds on every save so the values are written into the current element's child.
			Parameters.ConfigurationObject = configurationObject.Parameters;
			Parameters.Save();
		}

		public override void CopyTo(object copy)
		{
			// Any other type is ignored rather than raising an error.
			var typecopy = copy as WebInterfaceMemberOfOperationParametersSettings;

			if (typecopy == null)
			{
				return;
			}
			if (typecopy.Parameters == null)
			{
				typecopy.Parameters = new WebInterfaceMemberOfParametersSettings(ConfigurationType);
			}
			Parameters.CopyTo(typecopy.Parameters);
		}
	}
}
