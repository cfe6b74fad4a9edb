using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Interop.Adsi.Schema;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings for the Web Interface "Search" component. Search
	/// component facilitates various search actions in the Web Interface. For instance, usually
	/// there is "Quick Search" action on the Toolbar, there is "Simple Search" on the "Search" tab,
	/// there is "Advanced Search" dialog, alphabetical search. Quick search and simple search
	/// are managed by search types. Each type represents one searchable object class, such as
	/// user, computer, or group. Administrator may turn off a search type and the search type
	/// will disappear not shown in a drop down list on the Search tab but will remain in the
	/// "Advanced Search" dialog.
	/// </summary>
	internal class WebInterfaceSearchComponentSettings
		: WebInterfaceComponentSettings
	{
		/// <summary>
		/// <see cref="SearchComponentElement"/> instance that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private SearchComponentElement searchComponent;

		/// <summary>
		/// <see cref="WebInterfacePropertySettings"/> instance for that "Search" component.
		/// </summary>
		private List<WebInterfacePropertySettings> simpleSearchProperties;
		/// <summary>
		/// Search Object Type sets for the simple search.
		/// </summary>
		private List<WebInterfaceSearchObjectTypeSetSettings> simpleSearchObjectTypeSets;
		/// <summary>
		/// Search Object Type sets for the alphabetical search.
		/// </summary>
		private List<WebInterfaceSearchObjectTypeSetSettings> alpabeticalSearchObjectTypeSets;
		/// <summary>
		/// Search Object Type sets for the quick search.
		/// </summary>
		private List<WebInterfaceSearchObjectTypeSetSettings> quickSearchObjectTypeSets;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceSearchComponentSettings"/> class.
		/// </summary>
		/// <param name="configurationType"></param>
		public WebInterfaceSearchComponentSettings(string configurationType)
			: base(configurationType)
		{
			this.simpleSearchProperties =
				new List<WebInterfacePropertySettings>();
			this.simpleSearchObjectTypeSets =
				new List<WebInterfaceSearchObjectTypeSetSettings>();
			this.alpabeticalSearchObjectTypeSets =
				new List<WebInterfaceSearchObjectTypeSetSettings>();
			this.quickSearchObjectTypeSets =
				new List<WebInterfaceSearchObjectTypeSetSettings>();
		}

		#region Search properties settings
		/// <summary>
		/// Gets Search properties - properties that are used in simple/alphabetical
		/// search to search by strings similar to Partial/Begins/Equal search properties of
		/// Advanced Search.
		/// </summary>
		/// <value>The search properties.</value>
		public ICollection<WebInterfacePropertySettings> SimpleSearchProperties
		{
			get
			{
				return this.simpleSearchProperties;
			}
		}
		#endregion

		#region Search types
		/// <summary>
		/// Gets object types applicable for "Simple" search (on the "Search" tab of search area on bottom).
		/// </summary>
		/// <value>The simple search object types.</value>
		public IEnumerable<WebInterfaceSearchObjectTypeSetSettings> SimpleSearchObjectTypeSets
		{
			get
			{
				return this.simpleSearchObjectTypeSets;
			}
		}

		/// <summary>
		/// Gets object types applicable for "Alphabetical Search" (on the
		/// "Browse" && "Alphabetical Search" tabs of search area on bottom).
		/// </summary>
		/// <value>The alpabetical search object types.</value>
		public IEnumerable<WebInterfaceSearchObjectTypeSetSettings> AplhabeticalSearchObjectTypeSets
		{
			get
			{
				return this.alpabeticalSearchObjectTypeSets;
			}
		}

		/// <summary>
		/// Gets object types applicable for "Quick Search" (in the Toolbar area).
		/// </summary>
		/// <value>The quick search object types.</value>
		public IEnumerable<WebInterfaceSearchObjectTypeSetSettings> QuickSearchObjectTypeSets
		{
			get
			{
				return this.quickSearchObjectTypeSets;
			}
		}
		#endregion

		private bool AreSearchPropertiesModified()
		{
			// Without an element there is nothing to compare against, so no change is reported.
			if (this.searchComponent == null)
			{
				return false;
			}

			// Names are sorted on both sides, so reordering the search properties alone is not a
			// change.
			List<string> searchProperties = new List<string>();
			foreach (WebInterfacePropertySettings propertySettings in this.simpleSearchProperties)
			{
				searchProperties.Add(propertySettings.Name);
			}
			searchProperties.Sort();

			List<string> searchComponentProperties = new List<string>();
			foreach (PropertyNameElement propertyElement in this.searchComponent.SearchProperties)
			{
				searchComponentProperties.Add(propertyElement.PropertyName);
			}
			searchComponentProperties.Sort();

			if (searchProperties.Count != searchComponentProperties.Count)
				return true;

			if (!searchComponentProperties.SequenceEqual(searchProperties))
				return true;
			
			return false;
		}


		#region WebInterfaceComponentSettings implementation

		/// <summary>
		/// Gets or sets an element that corresponds to the settings.
		/// </summary>
		/// <value>
		/// <see cref="SearchComponentElement"/> instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="SearchComponentElement"/> instance.
		/// </exception>
		public override object ConfigurationObject
		{
			set
			{
				this.searchComponent = (value as SearchComponentElement);
				if (this.searchComponent == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(SearchComponentElement));
				}

				base.ConfigurationObject = value;
			}
		}

		/// <summary>
		/// Determines whether settings have been changed since last loaded/set to
		/// the default values.
		/// </summary>
		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.searchComponent);

			if (AreSearchPropertiesModified())
				return true;

			foreach (WebInterfaceSearchObjectTypeSetSettings setSettings in this.simpleSearchObjectTypeSets)
			{
				if (setSettings.IsModified())
					return true;
			}

			foreach (WebInterfaceSearchObjectTypeSetSettings setSettings in this.alpabeticalSearchObjectTypeSets)
			{
				if (setSettings.IsModified())
					return true;
			}

			foreach (WebInterfaceSearchObjectTypeSetSettings setSettings in this.quickSearchObjectTypeSets)
			{
				if (setSettings.IsModified())
					return true;
			}

			return base.IsModified();
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.searchComponent);

			this.simpleSearchProperties.Clear();
			foreach (PropertyNameElement propertyName in this.searchComponent.SearchProperties)
			{
				WebInterfacePropertySettings propertySettings =
					new WebInterfacePropertySettings(this.ConfigurationType);
				propertySettings.ConfigurationObject = propertyName;
				propertySettings.Load();

				this.simpleSearchProperties.Add(propertySettings);
			}

			this.simpleSearchObjectTypeSets.Clear();
			this.alpabeticalSearchObjectTypeSets.Clear();
			this.quickSearchObjectTypeSets.Clear();

			// Each search item gets three settings objects that share one element, each reading
			// and writing only the flags of its own search kind.
			foreach (SearchForItemElement searchForItem in this.searchComponent.SearchForItems)
			{
				WebInterfaceSearchObjectTypeSetSettings ssSearchObjectTypeSet =
					new WebInterfaceSearchObjectTypeSetSettings(this.ConfigurationType);
				ssSearchObjectTypeSet.ConfigurationObject = searchForItem;
				ssSearchObjectTypeSet.SearchType = WebInterfaceSearchObjectTypeSetTypes.SimpleSearch;
				ssSearchObjectTypeSet.Load();
				this.simpleSearchObjectTypeSets.Add(ssSearchObjectTypeSet);

				WebInterfaceSearchObjectTypeSetSettings alphaObjectTypeSet =
					new WebInterfaceSearchObjectTypeSetSettings(this.ConfigurationType);
				alphaObjectTypeSet.ConfigurationObject = searchForItem;
				alphaObjectTypeSet.SearchType = WebInterfaceSearchObjectTypeSetTypes.AlphabeticalSearch;
				alphaObjectTypeSet.Load();
				this.alpabeticalSearchObjectTypeSets.Add(alphaObjectTypeSet);

				WebInterfaceSearchObjectTypeSetSettings quickObjectTypeSet =
					new WebInterfaceSearchObjectTypeSetSettings(this.ConfigurationType);
				quickObjectTypeSet.ConfigurationObject = searchForItem;
				quickObjectTypeSet.SearchType = WebInterfaceSearchObjectTypeSetTypes.QuickSearch;
				quickObjectTypeSet.Load();
				this.quickSearchObjectTypeSets.Add(quickObjectTypeSet);
			}

			base.Load();
		}

		/// <summary>
		/// Loads some settings data from the Service (such as fullname of properties).
		/// </summary>
		internal void LoadDataFromService()
		{
			WebInterfaceConfigurationManager configurationService =
				WebInterfaceConfigurationManager.Instance;
			// Schema errors are swallowed, so a null or partial schema may reach the property
			// settings.
			IAdmServiceSchema schema = configurationService.GetServiceSchema(
				this.ConfigurationType,
				delegate(Exception e)
				{
					// do nothing, just avoid error propogation
				});

			foreach (WebInterfacePropertySettings propertySetting in this.SimpleSearchProperties)
			{
				propertySetting.LoadDataFromService(schema);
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.searchComponent);

			this.searchComponent.SearchProperties.Clear();
			foreach (WebInterfacePropertySettings propertySettings in this.simpleSearchProperties)
			{
				// Property settings create their own element on Save, so properties added in the
				// tool are written too.
				propertySettings.Save();
				PropertyNameElement propertyName = propertySettings.ConfigurationObject as PropertyNameElement;
				if (propertyName != null)
				{
					this.searchComponent.SearchProperties.Add(propertyName);
				}
			}


			// The shared items are cleared once, then every kind saves its flags into the same
			// elements; only the quick-search loop re-adds them, so each element is added once.
			this.searchComponent.SearchForItems.Clear();
			foreach (WebInterfaceSearchObjectTypeSetSettings objectTypeSettings in
				this.simpleSearchObjectTypeSets)
			{
				objectTypeSettings.Save();
			}

			foreach (WebInterfaceSearchObjectTypeSetSettings objectTypeSettings in
				this.alpabeticalSearchObjectTypeSets)
			{
				objectTypeSettings.Save();
			}

			foreach (WebInterfaceSearchObjectTypeSetSettings objectTypeSettings in
				this.quickSearchObjectTypeSets)
			{
				objectTypeSettings.Save();
				SearchForItemElement searchForItem =
					objectTypeSettings.ConfigurationObject as SearchForItemElement;
				if (searchForItem != null)
				{
					this.searchComponent.SearchForItems.Add(searchForItem);
				}
			}
			
			base.Save();
		}
		#endregion;
	}
}
