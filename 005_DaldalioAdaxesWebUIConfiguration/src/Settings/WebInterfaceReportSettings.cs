using System;
using System.Linq;
using System.Resources;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Reports;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings for a report in the Reports component. For more information
	/// on reports, see <see cref="WebInterfaceReportsComponentSettings"/>.
	/// </summary>
	internal class WebInterfaceReportSettings
		: WebInterfaceSettingsImpl
	{
		private string name;
		private bool visible;
		/// <summary>
		/// <see cref="ReportElement"/> instance that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		private ReportElement reportElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceReportSettings"/> class.
		/// </summary>
		public WebInterfaceReportSettings(string configurationType)
			: base(configurationType)
		{
			// New reports count as visible until Load reads the element.
			this.visible = true;
		}

		/// <summary>
		/// Gets the internal name of the report.
		/// </summary>
		/// <value>
		/// The internal name of the report.
		/// </value>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether report is visible in the interface.
		/// </summary>
		/// <value>True if report is visible, False otherwise.</value>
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
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportElement"/> instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.ReportElement"/> instance.
		/// </exception>
		public override object ConfigurationObject
		{
			get
			{
				return this.reportElement;
			}
			set
			{
				this.reportElement = value as Daldalio.Adaxes.Web.Configuration.ReportElement;
				if (this.reportElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(Daldalio.Adaxes.Web.Configuration.ReportElement));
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportElement);

			// Only visibility is compared; the name is read-only and never saved.
			return (this.reportElement.Visible != this.visible);
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportElement);

			this.visible = this.reportElement.Visible;
			// report name
			this.name = this.reportElement.Key;

			// try to create an instance of a report type
			IReport report = Activator.CreateInstance(this.reportElement.Type) as IReport;
			// The report's own name replaces the key only when the created object implements
			// IReport.
			if (report != null)
			{
				this.name = report.Name;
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
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.reportElement);

			this.reportElement.Visible = this.visible;
		}

		/// <summary>
		/// Copy settings to an other instance of the class.
		/// </summary>
		public override void CopyTo(object copy)
		{
			// no real use, report is copied simplitiously as a part of Reports component now.
		}
		#endregion;
	}
}
