using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings for a "subtype" of reports in the Web Interface Reports component.
	/// An example report subtype is "General" or "Reporting and Export".
	/// </summary>
	/// <remarks>
	/// For more information on reports, see <see cref="WebInterfaceReportsComponentSettings"/>.
	/// </remarks>
	internal class WebInterfaceReportSubtypeSettings
		: WebInterfaceSettingsImpl
	{
		private string name;
		private bool visible;
		/// <summary>
		/// <see cref="WebInterfaceReportSettings"/> that are stored in such a subtype.
		/// </summary>
		private List<WebInterfaceReportSettings> reports;
		/// <summary>
		/// <see cref="ReportSubtypeElement"/> instance that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private ReportSubtypeElement reportSubtypeElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceReportSubtypeSettings"/> class.
		/// </summary>
		/// <param name="configurationType"></param>
		public WebInterfaceReportSubtypeSettings(string configurationType)
			: base(configurationType)
		{
			this.visible = true;
			this.reports = new List<WebInterfaceReportSettings>();
		}

		/// <summary>
		/// Gets the visible name of the report subtype.
		/// </summary>
		/// <value>The name of the report subtype.</value>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets subtypes of reports.
		/// </summary>
		/// <value>Subtypes of reports.</value>
		public ICollection<WebInterfaceReportSettings> Reports
		{
			get
			{
				return this.reports;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether report subtype is visible
		/// in the Reports component.
		/// </summary>
		/// <value>True if report subtype is visible, False otherwise.</value>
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
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportSubtypeElement"/>
		/// instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportSubtypeElement"/>
		/// instance.
		/// </exception>
		public override object ConfigurationObject
		{
			get
			{
				return this.reportSubtypeElement;
			}
			set
			{
				this.reportSubtypeElement = value as ReportSubtypeElement;
				if (this.reportSubtypeElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(ReportSubtypeElement));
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportSubtypeElement);

			foreach (WebInterfaceReportSettings reportSetting in this.reports)
			{
				if (reportSetting.IsModified())
					return true;
			}

			// Visibility of the subtype itself is compared only after every nested report reports
			// no change.
			return
				(this.reportSubtypeElement.Visible != this.visible);
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportSubtypeElement);

			ReadFileGlobalResourceRetriever retriever =
				WebInterfaceConfigurationManager.Instance.GetResourceRetreiver(this.ConfigurationType);
			this.visible = this.reportSubtypeElement.Visible;
			// Without a resource retriever the raw title resource key is shown as the name.
			this.name = retriever != null ?
				retriever.GetResource(this.reportSubtypeElement.TitleResourceKey) :
				this.reportSubtypeElement.TitleResourceKey;

			// Reports are rebuilt from the element on each Load, discarding unsaved report
			// settings.
			this.reports.Clear();
			foreach (ReportElement report in this.reportSubtypeElement.Reports)
			{
				WebInterfaceReportSettings reportSettings =
					new WebInterfaceReportSettings(this.ConfigurationType);
				reportSettings.ConfigurationObject = report;
				reportSettings.Load();

				this.reports.Add(reportSettings);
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportSubtypeElement);
			this.reportSubtypeElement.Visible = this.visible;

			// Reports are cleared and re-added after each report saves itself, so the element list
			// mirrors the settings list.
			this.reportSubtypeElement.Reports.Clear();
			foreach (WebInterfaceReportSettings reportSetting in this.reports)
			{
				reportSetting.Save();
				ReportElement report =
					reportSetting.ConfigurationObject as ReportElement;
				if (report != null)
				{
					this.reportSubtypeElement.Reports.Add(report);
				}
			}
		}

		/// <summary>
		/// Copy settings to an other instance of the class.
		/// </summary>
		public override void CopyTo(object copy)
		{
			// no real use, report subtype is copied simplitiously as a part of Reports component now.
		}
		#endregion;
	}
}
