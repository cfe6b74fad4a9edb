using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies arguments for report.
	/// </summary>
	[
	ComVisible(true),
	Guid( "A7CAAB04-332D-4EBC-A93B-52DBEE16CB3E" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportArguments
	{
		/// <summary>
		/// Gets report id.
		/// </summary>
		string ReportId{get;}

		/// <summary>
		/// Gets or sets report scope.
		/// </summary>
		IAdmReportScope Scope{get;set;}

		/// <summary>
		/// Gets or sets an array of report columns.
		/// </summary>
		object[] Columns{get;set;}

		/// <summary>
		/// Gets or sets report recipient.
		/// </summary>
		IAdmTop Recipient{get;set;}

		/// <summary>
		/// Gets or sets 'PreloadDataForChart' property.
		/// </summary>
		/// <remarks>
		/// If this property is set to true then report results
		/// will be generated before opening the chart. In this case
		/// the chart always contains up-to-date data.
		/// If this property is set to false then report view
		/// will be opened immediately. The chart will update after
		/// report generation in this case.
		/// </remarks>
		bool PreloadDataForChart { get; set; }

		/// <summary>
		/// Sets parameter value.
		/// </summary>
		/// <param name="paramNameArg">A parameter name.</param>
		/// <param name="valueArg">A parameter value.</param>
		/// <remarks>
		/// The type of parameter value is said to be 'as simple as possible'.
		/// This means that the type of valueArg depends on the type of the parameter:
		/// 
		/// Type                                         | Type of value
		/// -------------------------------------------- | -------------
		/// ADM_PARAMETERTYPE_TEXT                       | String
		/// ADM_PARAMETERTYPE_NUMBER                     | Integer
		/// ADM_PARAMETERTYPE_BINARY                     | String
		/// ADM_PARAMETERTYPE_BOOLEAN                    | String
		/// ADM_PARAMETERTYPE_DATETIME                   | DateTime, String (this string is a UTC time in the format 'yyyymmddhhmmssmmm', i.e. in the same format as WMI DateTime)
		/// ADM_PARAMETERTYPE_DN	 	                 | ?
		/// ADM_PARAMETERTYPE_LIST	 	                 | String
		/// ADM_PARAMETERTYPE_OBJECT	                 | IAdmObjectReference
		/// ADM_PARAMETERTYPE_FILE	                     | IAdmEmbeddedFile, IAdmFileRef
		/// ADM_PARAMETERTYPE_ELEMENT	                 | String
		/// ADM_PARAMETERTYPE_URL	 	                 | String
		/// ADM_PARAMETERTYPE_SECRETSHARE                | ISecretShare (or null if a user doesn't have permission to read the secret)
		/// ADM_PARAMETERTYPE_INJECTOBJECT	 	         | IAdmTop
		/// ADM_PARAMETERTYPE_SAMACCOUNTNAME             | String
		/// ADM_PARAMETERTYPE_UPN                        | String
		/// ADM_PARAMETERTYPE_USERNAME                   | String
		/// ADM_PARAMETERTYPE_USERDOMAIN                 | String
		/// ADM_PARAMETERTYPE_USERDISPLAYNAME            | String
		/// ADM_PARAMETERTYPE_USERSID                    | String
		/// ADM_PARAMETERTYPE_USERGUID                   | String
		/// ADM_PARAMETERTYPE_ARRAY	 	                 | VARIANT_ARRAY<Any type>
		/// ADM_PARAMETERTYPE_IMAGE	 	                 | IAdmEmbeddedFile, IAdmFileRef
		/// ADM_PARAMETERTYPE_LINENUMBERS                | Any type (except IAdmEmbeddedFile - pass IAdmFileRef instead)
		/// 
		/// </remarks>
		void SetParameterValue(string paramNameArg, object valueArg);

		/// <summary>
		/// Gets parameter value in specific format.
		/// </summary>
		/// <param name="paramNameArg">A parameter name.</param>
		/// <param name="valueTargetArg">A rendering context.</param>
		/// <returns>A parameter value in specific format.</returns>
		string GetParameterValue(string paramNameArg, ADM_VALUETARGET_ENUM valueTargetArg);

		/// <summary>
		/// Gets parameter value in the format 'as simple as possible'.
		/// </summary>
		/// <param name="paramNameArg">A parameter name.</param>
		/// <returns>
		/// A parameter value in simple format.
		/// To see the type of value, look at <see cref="SetParameterValue"/>.
		/// </returns>
		object GetParameterValueAsIs(string paramNameArg);

		/// <summary>
		/// Resets values of all parameters (even of hidden ones) to undefined.
		/// </summary>
		void ResetAllParameterValues();

		/// <summary>
		/// Gets names of parameters.
		/// </summary>
		/// <param name="visibleOnlyArg">Specifies whether hidden parameters must be skipped.</param>
		/// <remarks>
		/// <paramref name="visibleOnlyArg"/> = true - only visible parameters.
		/// <paramref name="visibleOnlyArg"/> = false - both visible and hidden parameters.
		/// </remarks>
		/// <returns>An array of parameter names.</returns>
		string[] GetAllParameterNames(bool visibleOnlyArg);

		///<summary>
		/// Gets information about a parameter by its name.
		///</summary>
		///<param name="nameArg">Name of the parameter.</param>
		///<returns>A parameter object or null (Nothing).</returns>
		IAdmReportParameter GetParameter(string nameArg);

		/// <summary>
		/// Creates a copy of this object with all variables or macro expressions in value mappings replaced by their values.
		/// </summary>
		/// <param name="warningsArg">
		/// Warning(s) that occured while resolving values.
		/// </param>
		IAdmReportArguments ResolveValueReferences(out string[] warningsArg);

		/// <summary>
		/// Creates a copy of parameters with all variables or macro expressions in value mappings replaced by their values.
		/// </summary>
		/// <param name="warningsArg">
		/// Warning(s) that occured while resolving values.
		/// </param>
		IAdmReportParameter[] ResolveValueReferencesInParameters(out string[] warningsArg);
	}
}
