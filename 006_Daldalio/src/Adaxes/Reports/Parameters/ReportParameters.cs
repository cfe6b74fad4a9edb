/*
 * Stores the report parameters as one serialized string in the report's adm-ReportParameters
 * attribute and reads them back. Each entry is created through ReportParameterHelper, so every
 * entry is a report-specific parameter.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters;

internal class ReportParameters : AdmParameterList, ISerializableReportConfigSection
{
	public AdditionalSerializationModifications Serialize(Daldalio.Adaxes.Adsi.IAdmObject reportArg)
	{
		if (reportArg == null)
			throw new ArgumentNullException("reportArg");

		string serialized = this.Serialize();
		// An empty serialization clears the attribute instead of writing an empty string. The
		// method always returns null, so it adds no further modifications.
		if (string.IsNullOrEmpty(serialized))
			((Daldalio.Adaxes.Interop.Adsi.IADs)reportArg).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-ReportParameters", (object)null);
		else
			((Daldalio.Adaxes.Interop.Adsi.IADs)reportArg).Put("adm-ReportParameters", (object)serialized);

		return null;
	}

	public void Deserialize(IAdmObject reportArg)
	{
		if (reportArg == null)
			throw new ArgumentNullException("reportArg");

		// A missing attribute yields null, which is passed to the base Deserialize unchanged.
		string data = AdsiHelper.GetAttributeValue<string>(reportArg, "adm-ReportParameters", null, false);
		base.Deserialize(data);
	}

	public override IAdmParameter CreateParameter(ADM_PARAMETERTYPE_ENUM type)
	{
		return ReportParameterHelper.CreateParameter(type);
	}
}
