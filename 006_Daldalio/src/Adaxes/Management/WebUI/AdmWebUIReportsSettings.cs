using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;


namespace Daldalio.Adaxes.Management.WebUI
{
	#region AdmWebUIReportsSettings

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Provides access to reports behavior settings.
	/// </summary>
	///
	/// <remarks>
	/// NOTE: <see cref="AdmWebUIReportsSettings"/> is an XML
	/// serializable class. The order of the fields or properties declaration determines the order of the
	/// corresponding items in an XML schema of the <see cref="AdmWebUIReportsSettings"/> class
	/// instances. If you refine the class declaration by inserting, removing or changing order of the fields
	/// or properties, please also check the XML schema file in 'ManagementInterface\WebUI\Resources'
	/// directory and update it according to the new changes.
	/// </remarks>
	/// ------------------------------------------------------------------------
	[XmlRoot("reportsSettings", Namespace = AdaxesXml.NamespaceUri)]
	public partial class AdmWebUIReportsSettings
		: AdmWebUIConfigurationSettingsContainer
		, IAdmWebUIReportsSettings
	{
		#region Members

		private bool showOverviewsEnabled;
		private bool showReportsEnabled;
		private bool showScheduledReportsEnabled;
		private bool showRecentlyViewedReportsEnabled;
		private bool selfSchedulingOfReportsEnabled;
		private bool pinningOfReportsEnabled;
		/// <summary>
		/// Not written as an element itself; it goes to XML through OverviewVisibilityModeInternal
		/// as an int attribute.
		/// </summary>
		private ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM overviewVisibilityMode;
		private ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM reportsVisibilityMode;
		/// <summary>
		/// Null and empty are both possible here; the getter returns an empty array for either.
		/// </summary>
		private string[] specificOverviews;
		private string[] specificReports;

		#endregion

		#region Properties

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether overviews should be displayed.
		/// </summary>
		///
		/// <value>
		/// True if overviews should be displayed; otherwise, false. The default value is true.
		/// </value>
		/// ====================================================================
		[XmlAttribute("showOverviewsEnabled")]
		public bool ShowOverviewsEnabled
		{
			get
			{
				return showOverviewsEnabled;
			}
			set
			{
				showOverviewsEnabled = value;
			}
		}


		/// ====================================================================
		/// <summary>
		/// Gets a value indicating the overview's visibility mode.
		/// One of the <see cref="ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM"/> values.
		/// </summary>
		///
		/// <value>
		/// The default value is <see cref="ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_MODE_ALL" />.
		/// </value>
		///
		/// <seealso cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIReportsSettings.SpecificOverviews"/>
		/// ====================================================================
		[XmlIgnore]
		public ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM OverviewVisibilityMode
		{
			get
			{
				return overviewVisibilityMode;
			}
			set
			{
				overviewVisibilityMode = value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets the list of specific overviews.
		/// </summary>
		///
		/// <value>
		/// A set of specific overview names if the <see cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIReportsSettings.OverviewVisibilityMode"/>
		/// is set to <see cref="ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_MODE_SPECIFIC"/>. 
		/// </value>
		/// ====================================================================
		[XmlArray("specificOverviews", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Type = typeof(string))]
		public string[] SpecificOverviews
		{
			get
			{
				// A clone is returned so callers cannot change the stored list by editing the
				// result.
				return (specificOverviews != null) ? (string[])specificOverviews.Clone() : new string[0];
			}
			set
			{
				if (value == null)
				{
					specificOverviews = null;
					return;
				}

				// Duplicates and null or empty names are removed, and the first occurrence keeps
				// its order. For example, "a", "", "a", "b" is stored as "a", "b". The comparison
				// is case-sensitive.
				specificOverviews = value.Distinct().Where(item => !string.IsNullOrEmpty(item)).ToArray();
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether the reports are visible.
		/// </summary>
		///
		/// <value>
		/// True if the reports should be displayed, false otherwise.
		/// The default value is True.
		/// </value>
		/// ====================================================================
		[XmlAttribute("showReportsEnabled")]
		public bool ShowReportsEnabled
		{
			get
			{
				return showReportsEnabled;
			}
			set
			{
				showReportsEnabled = value;
			}
		}


		/// ====================================================================
		/// <summary>
		/// Gets the list of specific reports.
		/// </summary>
		///
		/// <value>
		/// A set of specific report names if the <see cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIReportsSettings.ReportsVisibilityMode"/>
		/// is set to <see cref="ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_MODE_SPECIFIC"/>. 
		/// </value>
		///
		/// <seealso cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIReportsSettings.ReportsVisibilityMode"/>
		/// ====================================================================
		[XmlArray("specificReports", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Type = typeof(string))]
		public string[] SpecificReports
		{
			get
			{
				// Returns a clone, or an empty array when nothing is stored.
				return (specificReports != null) ? (string[])specificReports.Clone() : new string[0];
			}
			set
			{
				if (value == null)
				{
					specificReports = null;
					return;
				}

				// Same cleanup as overviews: ordinal distinct, blanks dropped, for example "x",
				// null, "x" becomes "x".
				specificReports = value.Distinct().Where(item => !string.IsNullOrEmpty(item)).ToArray();
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating the report's visibility mode.
		/// One of the <see cref="ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM"/> values.
		/// </summary>
		///
		/// <value>
		/// The default value is <see cref="ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_MODE_ALL" />.
		/// </value>
		///
		/// <seealso cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIReportsSettings.SpecificReports"/>
		/// ====================================================================
		[XmlIgnore]
		public ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM ReportsVisibilityMode
		{
			get
			{
				return reportsVisibilityMode;
			}
			set
			{
				reportsVisibilityMode = value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether the scheduled reports are visible.
		/// </summary>
		///
		/// <value>
		/// True if the scheduled reports should be shown, false otherwise.
		/// </value> 
		/// ====================================================================
		[XmlAttribute("showScheduledReportsEnabled")]
		public bool ShowScheduledReportsEnabled
		{
			get
			{
				return showScheduledReportsEnabled;
			}
			set
			{
				showScheduledReportsEnabled = value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether the recently viewed reports are visibile.
		/// </summary>
		///
		/// <value>
		/// True if the recent items can be shown, false otherwise.
		/// </value> 
		/// ====================================================================
		[XmlAttribute("showRecentlyViewedReportsEnabled")]
		public bool ShowRecentlyViewedReportsEnabled
		{
			get
			{
				return showRecentlyViewedReportsEnabled;
			}
			set
			{
				showRecentlyViewedReportsEnabled = value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether self scheduling of reports is enabled.
		/// </summary>
		///
		/// <value>
		/// True if self schedule is enabled, false otherwise.
		/// </value>
		/// ====================================================================
		[XmlAttribute("selfSchedulingOfReportsEnabled")]
		public bool SelfSchedulingOfReportsEnabled
		{
			get
			{
				return selfSchedulingOfReportsEnabled;
			}
			set
			{
				selfSchedulingOfReportsEnabled = value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether pinning of reports is enabled.
		/// </summary>
		///
		/// <value>
		/// True if pinning is enabled, false otherwise.
		/// </value>
		/// ====================================================================
		[XmlAttribute("pinningOfReportsEnabled")]
		public bool PinningOfReportsEnabled
		{
			get
			{
				return pinningOfReportsEnabled;
			}
			set
			{
				pinningOfReportsEnabled = value;
			}
		}

		#endregion

		#region Protected

		/// ====================================================================
		/// <inheritdoc cref="AdmWebUIConfigurationSettingsContainer.AddChildContainers"/>
		/// ====================================================================
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				// Checked here even though the base receives the same argument, so a null fails
				// before any base work is done.
				throw new ArgumentNullException("children");
			}

			//	all our data is simple properties, no base collection we can clone, so nothing to clone here
			base.AddChildContainers(children);
		}

		#endregion
	}

	#endregion

	#region Properties for serialization

	public partial class AdmWebUIReportsSettings
	{
		/// ====================================================================
		/// <summary>
		/// Gets or sets a value indicating the overview's visibility mode for serialization.
		/// </summary>
		///
		/// <remarks>
		/// This property is used for serialization and is not for external usage.
		/// </remarks>
		/// ====================================================================
		[XmlAttribute("overviewVisibilityMode")]
		public int OverviewVisibilityModeInternal
		{
			get
			{
				// Stored as a number, so renumbering enum members would change how existing XML is
				// read.
				return (int)overviewVisibilityMode;
			}
			set
			{
				// The int is not range-checked; an undefined number is kept as an enum value that
				// matches no named member.
				overviewVisibilityMode = (ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM)value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets or sets a value indicating the report's visibility mode for serialization.
		/// </summary>
		///
		/// <remarks>
		/// This property is used for serialization and is not for external usage.
		/// </remarks>
		/// ====================================================================
		[XmlAttribute("reportsVisibilityMode")]
		public int ReportsVisibilityModeInternal
		{
			get
			{
				return (int)reportsVisibilityMode;
			}
			set
			{
				// No range check is made; an undefined number read from XML is kept as given.
				reportsVisibilityMode = (ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM)value;
			}
		}
	}

	#endregion
}
