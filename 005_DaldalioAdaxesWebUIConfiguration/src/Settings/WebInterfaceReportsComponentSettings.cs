using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings for the Web Interface Reports component.
	/// </summary>
	/// <remarks>
	/// Reports in the Web Interface are shown on the "Reports" tab in Tools.
	/// Reports are shown in a tree where on the highest level there report groups,
	/// on the next report types, and in the most nested categories reports.
	/// For instance, global reports contains "Workstations" group, that
	/// contains "General" type and "Workstation Inventory" report. You can change
	/// visibility of groups, types, and single reports.
	/// </remarks>
	internal class WebInterfaceReportsComponentSettings
		: WebInterfaceComponentSettings
	{
		/// <summary>
		/// <see cref="ReportsComponentElement"/> instance that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private ReportsComponentElement reportsComponent;

		/// <summary>
		/// <see cref="WebInterfaceReportTypeSettings"/> instance.
		/// </summary>
		private List<WebInterfaceReportTypeSettings> reportTypesSettings;

		/// <summary>
		/// <see cref="WebInterfaceReportsComponentSettings"/> initialization.
		/// </summary>
		/// <param name="configurationType"></param>
		public WebInterfaceReportsComponentSettings(string configurationType)
			: base(configurationType)
		{
			this.reportTypesSettings = new List<WebInterfaceReportTypeSettings>();
		}

		#region Report types and reports visibility settings
		/// <summary>
		/// Gets report types.
		/// </summary>
		/// <value>The report groups.</value>
		/// <remarks>
		/// Report type contains report subtype, that contains reports.
		/// For instance, types are "General" or "Reporting and Export"
		/// subtypes are reports in these types.
		/// </remarks>
		public IEnumerable<WebInterfaceReportTypeSettings> ReportTypes
		{
			get
			{
				return this.reportTypesSettings;
			}
		}
		#endregion

		#region WebInterfaceComponentSettings implementation
		/// <summary>
		/// Gets or sets an element that corresponds to the settings.
		/// </summary>
		/// <value>
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportsComponentElement"/>
		/// instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportsComponentElement"/>
		/// instance.
		/// </exception>
		public override object ConfigurationObject
		{
			set
			{
				this.reportsComponent = value as ReportsComponentElement;
				if (this.reportsComponent == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(ReportsComponentElement));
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportsComponent);

			// Any change in a nested type, subtype or report makes the whole component modified,
			// checked before the base settings.
			foreach (WebInterfaceReportTypeSettings reportTypeSettings in this.reportTypesSettings)
			{
				if (reportTypeSettings.IsModified())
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportsComponent);

			// Clearing first keeps repeated Load calls from duplicating report types.
			this.reportTypesSettings.Clear();
			foreach (ReportTypeElement reportType in this.reportsComponent.Reports)
			{
				WebInterfaceReportTypeSettings reportTypeSettings =
					new WebInterfaceReportTypeSettings(this.ConfigurationType);
				reportTypeSettings.ConfigurationObject = reportType;
				reportTypeSettings.Load();

				this.reportTypesSettings.Add(reportTypeSettings);
			}

			base.Load();
		}

		/// <summary>
		/// Saves settings to the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportsComponent);

			// The element list is rebuilt from the settings list, so its order and membership
			// follow the settings after Save.
			this.reportsComponent.Reports.Clear();
			foreach (WebInterfaceReportTypeSettings reportTypeSettings in this.reportTypesSettings)
			{
				reportTypeSettings.Save();
				ReportTypeElement reportType =
					reportTypeSettings.ConfigurationObject as ReportTypeElement;
				// Only settings whose element is a ReportTypeElement are written back; others are
				// left out of the rebuilt list.
				if (reportType != null)
				{
					this.reportsComponent.Reports.Add(reportType);
				}
			}

			base.Save();
		}
		#endregion;
	}
}
