using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings for a "type" of reports in the Web Interface Reports component.
	/// An example report type is "General" or "Reporting and Export".
	/// </summary>
	/// <remarks>
	/// For more information on reports, see <see cref="WebInterfaceReportsComponentSettings"/>.
	/// </remarks>
	internal class WebInterfaceReportTypeSettings
		: WebInterfaceSettingsImpl
	{
		private string name;
		private bool visible;
		/// <summary>
		/// <see cref="WebInterfaceReportSubtypeSettings"/> settings that correspond to the reports type.
		/// </summary>
		private List<WebInterfaceReportSubtypeSettings> reportSubtypesSettings;
		/// <summary>
		/// <see cref="ReportTypeElement"/> instance that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private ReportTypeElement reportTypeElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceReportTypeSettings"/> class.
		/// </summary>
		/// <param name="configurationType"></param>
		public WebInterfaceReportTypeSettings(string configurationType)
			: base(configurationType)
		{
			this.visible = true;
			this.reportSubtypesSettings = new List<WebInterfaceReportSubtypeSettings>();
		}

		/// <summary>
		/// Gets the visible name of the report type.
		/// </summary>
		/// <value>The name of the report type.</value>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets report subtypes that correspond to the report type.
		/// </summary>
		/// <value>Report subtypes of the report type.</value>
		public IEnumerable<WebInterfaceReportSubtypeSettings> Subtypes
		{
			get
			{
				// Returned read-only so callers can toggle subtypes but not add or remove them.
				return this.reportSubtypesSettings.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether report type is visible
		/// in the Reports component.
		/// </summary>
		/// <value>True if report type is visible, False otherwise.</value>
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
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportTypeElement"/>
		/// instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportTypeElement"/>
		/// instance.
		/// </exception>
		public override object ConfigurationObject
		{
			get
			{
				return this.reportTypeElement;
			}
			set
			{
				this.reportTypeElement = value as ReportTypeElement;
				if (this.reportTypeElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(ReportTypeElement));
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportTypeElement);

			foreach (WebInterfaceReportSubtypeSettings reportSubtypeSetting in this.reportSubtypesSettings)
			{
				if (reportSubtypeSetting.IsModified())
					return true;
			}

			return
				(this.reportTypeElement.Visible != this.visible);
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportTypeElement);

			ReadFileGlobalResourceRetriever retriever =
				WebInterfaceConfigurationManager.Instance.GetResourceRetreiver(this.ConfigurationType);
			this.visible = this.reportTypeElement.Visible;
			// The visible name comes from resources when a retriever exists for this configuration
			// type, otherwise the title key is used.
			this.name = retriever != null ?
				retriever.GetResource(this.reportTypeElement.TitleResourceKey) :
				this.reportTypeElement.TitleResourceKey;

			// Subtype settings are rebuilt, and each subtype loads its own reports.
			this.reportSubtypesSettings.Clear();
			foreach (ReportSubtypeElement reportSubtype in this.reportTypeElement.Subtypes)
			{
				WebInterfaceReportSubtypeSettings reportsubtypeSettings =
					new WebInterfaceReportSubtypeSettings(this.ConfigurationType);
				reportsubtypeSettings.ConfigurationObject = reportSubtype;
				reportsubtypeSettings.Load();

				this.reportSubtypesSettings.Add(reportsubtypeSettings);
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportTypeElement);
			this.reportTypeElement.Visible = this.visible;

			// Subtypes are saved before being re-added, so each rebuilt element carries its
			// reports' current visibility.
			this.reportTypeElement.Subtypes.Clear();
			foreach (WebInterfaceReportSubtypeSettings reportSubtypeSetting in this.reportSubtypesSettings)
			{
				reportSubtypeSetting.Save();
				ReportSubtypeElement reportSubtype =
					reportSubtypeSetting.ConfigurationObject as ReportSubtypeElement;
				if (reportSubtype != null)
				{
					this.reportTypeElement.Subtypes.Add(reportSubtype);
				}
			}
		}

		/// <summary>
		/// Copy settings to an other instance of the class.
		/// </summary>
		public override void CopyTo(object copy)
		{
			// no real use, report type is copied simplitiously as a part of Reports component now.
		}
		#endregion;
	}
}
