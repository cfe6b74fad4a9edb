using System;
using System.Collections.Generic;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;

using IAdmReportColumns = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportColumns;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Administrative report "Total Count" chart.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( true )]
	public class AdmReportChartTotalCount :
		AdmReportChartBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmReportChartTotalCount"/> class.
		/// </summary>
		/// <param name="columns">Columns from parent report.</param>
		/// <param name="clientContext">The client context</param>
		/// <param name="pipelined">True, if report is pipelined.</param>
		public AdmReportChartTotalCount(
			IAdmReportColumns columns,
			ClientContext clientContext,
			bool pipelined
			)
			: base( columns, clientContext, pipelined )
		{
		}

		#region AdmReportChartBase implementation

		#region Serialization

		/// <summary>
		/// Serialize chart XML (this is called by default Serialize, implement it instead of Serialize when possible)
		/// </summary>
		/// <param name="report">Parent report.</param>
		/// <param name="writer">XML writer.</param>
		/// <returns>
		/// Null or <see cref="AdditionalSerializationModifications"/>.
		/// </returns>
		protected override AdditionalSerializationModifications Serialize(
			IAdmObject report,
			XmlWriter writer
			)
		{
			// This chart has no settings of its own, so nothing beyond what the base class writes
			// is stored.
			return null;
		}

		/// <summary>
		/// Deserializes chart XML (this is called by default Deserialize, implement it instead of Deserialize when possible)
		/// </summary>
		/// <param name="report">Parent report.</param>
		/// <param name="reader">XML reader.</param>
		protected override void Deserialize(
			IAdmObject report,
			XmlReader reader
			)
		{
		}

		#endregion Serialization

		/// <summary>
		/// Chart type.
		/// </summary>
		public override Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM Type
		{
			get
			{
				return Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT;
			}
		}

		/// <summary>
		/// Gets list of AD properties required by this report chart to calculate.
		/// </summary>
		/// <returns>
		/// List of AD properties or null.
		/// </returns>
		public override string[] GetInvolvedAdObjectProperties()
		{
			// Only the item count is needed, so no directory properties are requested.
			return null;
		}

		#endregion AdmReportChartBase implementation
	}
}
