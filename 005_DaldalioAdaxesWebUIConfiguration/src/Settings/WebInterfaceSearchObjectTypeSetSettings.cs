using System;
using System.Linq;
using System.Resources;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Internal type of the search object type settings, that determines where is settings
	/// used: in a Simple search, Alphabetical search, or Quick search components of the Web
	/// Interface.
	/// </summary>
	internal enum WebInterfaceSearchObjectTypeSetTypes
	{
		/// <summary>
		/// Search Object Type Settings that represent configuration values for "classes" of
		/// objects used in "Simple" search of the Web Interface. Simple search is available
		/// on the "Search" tab in the search area (below the Object Manager) and in the
		/// "Advanced Search" dialog.
		/// </summary>
		SimpleSearch,
		/// <summary>
		/// Search Object Type Settings that represent configuration values for "classes" of
		/// objects used in alphabetical search of the Web Interface. Alphabetical search is
		/// available on the "Browse" and on the "Alphabetical Search" tabs in the search area
		/// (below the Object Manager).
		/// </summary>
		AlphabeticalSearch,
		/// <summary>
		/// Search Object Type Settings that represent configuration values for "classes" of
		/// objects used in Quick search of the Web Interface. Quick search is available in the
		/// Toolbar in the top of the Web Interface screen.
		/// </summary>
		QuickSearch
	}

	/// <summary>
	/// Represents configuration settings for "an object type" in one of search facilities of the
	/// Web Interface, that is alphabetical search, simple search, or quick search.
	/// </summary>
	/// <remarks>
	/// The same settings object (<see cref="SearchForItemElement"/>) is shared by all the three
	/// search facilities. This type manages exactly one Search Object Type element that is one of
	/// three available.
	/// </remarks>
	internal class WebInterfaceSearchObjectTypeSetSettings
		: WebInterfaceSettingsImpl
	{
		/// <summary>
		/// The name is shared across search kinds, while visible and default apply only to the kind
		/// set in searchType.
		/// </summary>
		private string name;
		private bool defaultType;
		private bool visible;
		private WebInterfaceSearchObjectTypeSetTypes searchType;
		/// <summary>
		/// <see cref="SearchForItemElement"/> instance that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private SearchForItemElement searchForItemElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceSearchObjectTypeSetSettings"/> class.
		/// </summary>
		public WebInterfaceSearchObjectTypeSetSettings(string configurationType)
			: base(configurationType)
		{
			// New objects start visible and default until Load reads the flags for their search
			// kind.
			this.defaultType = true;
			this.visible = true;
		}

		/// <summary>
		/// Gets the internal name of the object class (type).
		/// </summary>
		/// <value>
		/// The internal name of the object class (type).
		/// </value>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether object type is default
		/// for the specified kind of search.
		/// </summary>
		/// <value>True if element is default, False otherwise.</value>
		public bool Default
		{
			get
			{
				return this.defaultType;
			}
			set
			{
				this.defaultType = value;
			}
		}

		/// <summary>
		/// Sets the value which determines the type of search for that object.
		/// </summary>
		public WebInterfaceSearchObjectTypeSetTypes SearchType
		{
			set
			{
				this.searchType = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether object type visible
		/// and could be searched using that object type.
		/// </summary>
		/// <value>True if object type is visible, False otherwise.</value>
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.visible = value;
			}
		}


		#region WebInterfaceSettingsImpl implementation
		/// <summary>
		/// Gets or sets an element that corresponds to the settings.
		/// </summary>
		/// <value>
		/// <see cref="Daldalio.Adaxes.Web.Configuration.SearchForItemElement"/> instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.SearchForItemElement"/> instance.
		/// </exception>
		public override object ConfigurationObject
		{
			get
			{
				return this.searchForItemElement;
			}
			set
			{
				this.searchForItemElement = value as SearchForItemElement;
				if (this.searchForItemElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(SearchForItemElement));
				}
			}
		}

		/// <summary>
		/// Determines whether settings have been changed since last loaded/set to
		/// the default values.
		/// </summary>
		/// <returns>
		/// <value>True if settings are changed, False otherwise.</value>
		/// </returns>
		public override bool IsModified()
		{
			// The search type must be set before Load, IsModified or Save; with an undefined value
			// no flags are read or written and no change is reported.
			switch (this.searchType)
			{
				case WebInterfaceSearchObjectTypeSetTypes.AlphabeticalSearch:
					// Unlike Load and Save, this does not check for a null element and throws if
					// none was assigned.
					return (this.searchForItemElement.VisibleForAlphabeticalSearch != this.visible) ||
						(this.searchForItemElement.DefaultForAlphabeticalSearch != this.defaultType);
				case WebInterfaceSearchObjectTypeSetTypes.QuickSearch:
					return (this.searchForItemElement.VisibleForQuickSearch != this.visible) ||
						(this.searchForItemElement.DefaultForQuickSearch != this.defaultType);
				case WebInterfaceSearchObjectTypeSetTypes.SimpleSearch:
					return (this.searchForItemElement.VisibleForSimpleSearch != this.visible) ||
						(this.searchForItemElement.DefaultForSimpleSearch != this.defaultType);
				default:
					return false;
			}
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.searchForItemElement);

			ReadFileGlobalResourceRetriever retriever =
				WebInterfaceConfigurationManager.Instance.GetResourceRetreiver(this.ConfigurationType);
			// Without a resource retriever the title resource key itself is used as the name.
			string name = retriever != null ?
				retriever.GetResource(this.searchForItemElement.TitleResourceKey) :
				this.searchForItemElement.TitleResourceKey;
			this.name = name;

			switch (this.searchType)
			{
				case WebInterfaceSearchObjectTypeSetTypes.AlphabeticalSearch:
					this.visible = this.searchForItemElement.VisibleForAlphabeticalSearch;
					this.defaultType = this.searchForItemElement.DefaultForAlphabeticalSearch;
					break;
				case WebInterfaceSearchObjectTypeSetTypes.QuickSearch:
					this.visible = this.searchForItemElement.VisibleForQuickSearch;
					this.defaultType = this.searchForItemElement.DefaultForQuickSearch;
					break;
				case WebInterfaceSearchObjectTypeSetTypes.SimpleSearch:
					this.visible = this.searchForItemElement.VisibleForSimpleSearch;
					this.defaultType = this.searchForItemElement.DefaultForSimpleSearch;
					break;
			}
		}

		/// <summary>
		/// Saves settings to the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.searchForItemElement);

			// Only the flags for this kind are written, so the other two kinds' values on the
			// shared element are kept.
			switch (this.searchType)
			{
				case WebInterfaceSearchObjectTypeSetTypes.AlphabeticalSearch:
					this.searchForItemElement.VisibleForAlphabeticalSearch = this.visible;
					this.searchForItemElement.DefaultForAlphabeticalSearch = this.defaultType;
					break;
				case WebInterfaceSearchObjectTypeSetTypes.QuickSearch:
					this.searchForItemElement.VisibleForQuickSearch = this.visible;
					this.searchForItemElement.DefaultForQuickSearch = this.defaultType;
					break;
				case WebInterfaceSearchObjectTypeSetTypes.SimpleSearch:
					this.searchForItemElement.VisibleForSimpleSearch = this.visible;
					this.searchForItemElement.DefaultForSimpleSearch = this.defaultType;
					break;
			}
		}

		/// <summary>
		/// Copy settings to an other instance of the class.
		/// </summary>
		public override void CopyTo(object copy)
		{
			// no real use, it is used for <search_object_type> settings nested in "alphabetical search", "simple search" and "quich search" now.
		}
		#endregion;
	}
}
