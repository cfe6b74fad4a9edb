using System;
using System.Linq;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Interop.Adsi.Schema;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings specific for an object property. Object property may be
	/// included in search component (see <see cref="WebInterfaceSearchComponentSettings"/>)
	/// or password management component (see <see cref="WebInterfacePasswordManagementSettings"/>).
	/// </summary>
	internal class WebInterfacePropertySettings : WebInterfaceSettingsImpl
	{
		private string name;
		/// <summary>
		/// <see cref="PropertyNameElement"/> instance that corresponds to that object property.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private PropertyNameElement propertyNameElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfacePropertySettings"/> class.
		/// </summary>
		/// <param name="configurationType"></param>
		public WebInterfacePropertySettings(string configurationType)
			: base(configurationType)
		{
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.</returns>
		public override string ToString()
		{
			return this.DisplayName;
		}

		/// <summary>
		/// Gets internal property name.
		/// </summary>
		/// <value>Internal property name.</value>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Gets or sets display name of the property.
		/// </summary>
		/// <value>Display name of the property.</value>
		public string DisplayName
		{
			get;
			set;
		}

		#region WebInterfaceSettingsImpl implementation
		/// <summary>
		/// Gets or sets an element that corresponds to the settings.
		/// </summary>
		/// <value>
		/// <see cref="Daldalio.Adaxes.Web.Configuration.PropertyNameElement"/> instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.PropertyNameElement"/> instance.
		/// </exception>
		public override object ConfigurationObject
		{
			get
			{
				return this.propertyNameElement;
			}
			set
			{
				this.propertyNameElement = value as Daldalio.Adaxes.Web.Configuration.PropertyNameElement;
				if (this.propertyNameElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(Daldalio.Adaxes.Web.Configuration.PropertyNameElement));
				}
			}
		}

		/// <summary>
		/// Whether settings have been changed since last loaded (or deafult values are set).
		/// </summary>
		/// <returns>True if settings are changed, False otherwise.</returns>
		public override bool IsModified()
		{
			// Search properties are compared by name in the search component, so this object never
			// reports a change itself.
			return false;
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.propertyNameElement);

			// The display name starts equal to the internal name; LoadDataFromService relies on
			// that equality to know it has not been resolved yet.
			this.name = this.propertyNameElement.PropertyName;
			this.DisplayName = this.name;
		}

		/// <summary>
		/// Loads the settings from the Service.
		/// </summary>
		internal void LoadDataFromService(IAdmServiceSchema schema)
		{
			// A display name that already differs from the internal name has been resolved or set,
			// so the schema is not consulted again.
			if (this.name != this.DisplayName)
			{
				return;
			}

			this.DisplayName =
				WebInterfaceSchemaHelper.GetPropertyDisplayName(this.name, schema);
		}

		/// <summary>
		/// Saves settings to the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Save()
		{
			// Unlike the other settings, Save creates an element when none was assigned, so a
			// property added in the tool can be saved without a prior Load.
			if (this.propertyNameElement == null)
			{
				this.propertyNameElement = new PropertyNameElement();
			}
			this.propertyNameElement.PropertyName = this.name;
		}

		/// <summary>
		/// Copy settings to an other instance of the class.
		/// </summary>
		public override void CopyTo(object copy)
		{
			// no real use, it is used for <property> settings nested in "search component" and "password management component" now.
		}
		#endregion;
	}
}
