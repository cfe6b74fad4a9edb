/*
 * Creates report parameters by type and resolves their value references against report arguments.
 * Each report parameter class forwards ResolveValueReferences here, and ReportParameters builds
 * its entries through CreateParameter.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters;

public static class ReportParameterHelper
{
	/// <summary>
	/// Maps a parameter type to its report-specific class. A type not listed throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	internal static IAdmReportParameter CreateParameter(ADM_PARAMETERTYPE_ENUM type)
	{
		switch (type)
		{
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
				return new AdmReportParameterCheck();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
			// Plain text and encrypted text share one report class.
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_ENCRYPTEDTEXT:
				return new AdmReportParameterText();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
				return new AdmReportParameterDateTime();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
				return new AdmReportParameterListOfValues();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST:
				return new AdmReportParameterCheckList();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
				return new AdmReportParameterDirectoryObject();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME:
				return new AdmReportParameterPropertyName();
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LDAPFILTER:
				return new AdmReportParameterLdapFilter();
			default:
				throw new ArgumentOutOfRangeException("type", ParameterStrings.ErrorNotSupportedParameterType);
		}
	}

	/// <summary>
	/// Wraps the arguments in a context factory and lets the base parameter resolve itself. The
	/// resolved result must still be a report parameter, otherwise InvalidCastException is thrown.
	/// </summary>
	internal static IAdmReportParameter ResolveValueReferences(AdmParameterBase param,
		IAdmReportArguments args, out string[] warnings)
	{
		if (param == null)
			throw new ArgumentNullException("param");
		// Only the concrete AdmReportArguments class is accepted. Null and other implementations
		// of the interface fail here, before any resolution starts.
		if (!(args is AdmReportArguments))
			throw new InvalidCastException();

		ResolveReportValueReferenceContextFactory factory =
			new ResolveReportValueReferenceContextFactory(args);
		IAdmReportParameter resolved =
			param.ResolveValueReferences(factory, out warnings) as IAdmReportParameter;
		if (resolved == null)
		{
			throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
				ParameterStrings.ErrorCantCastParamTemplate,
				typeof(IAdmReportParameter)));
		}

		return resolved;
	}
}
