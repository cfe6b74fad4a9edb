/*
 * Fetches a password self-service statistics report, or resets that report's cache, on a target
 * object that exposes the statistics interface. ReportType selects the report and ReportOperation
 * selects between getting the report and resetting its cache. Both values are persisted as integer
 * XML attributes and read back from them. The operation decides the operation-type string, the
 * execution branch and the display template, and GetCurrentOperationType keeps the type matching
 * and type listing consistent with each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Represents an action to get password self-service statistics.
	/// </summary>
	[ComVisible(true),
	 XmlSchemaProvider("GetSchema")]
	public class PasswordSelfServiceReportAction : ActionBase, IAdmPasswordSelfServiceReportAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordSelfServiceReportAction"/>
		/// class.
		/// </summary>
		public PasswordSelfServiceReportAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordSelfServiceReportAction"/>
		/// class.
		/// </summary>
		public PasswordSelfServiceReportAction(ClientContext clientContext, bool pipelined)
			: base( clientContext, pipelined )
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the specified statistics to retrieve and display.
		/// </summary>
		public ADM_PSSREPORTTYPE_ENUM ReportType
		{
			get
			{
				return reportType;
			}
			set
			{
				reportType = value;
			}
		}

		/// <summary>
		/// Gets or sets the operation of the password self-service report.
		/// Default value is <see cref="ADM_PSSREPORTOPERATION_ENUM.ADM_PSS_GET_REPORT"/>
		/// </summary>
		public ADM_PSSREPORTOPERATION_ENUM ReportOperation
		{
			get
			{
				return reportOperation;
			}
			set
			{
				reportOperation = value;
			}
		}

		#endregion

		#region IXmlSerializable members

		/// <summary>
		/// Returns an XML Schema definition for the serialized data.
		/// </summary>
		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			if ( schemas == null )
			{
				throw new ArgumentNullException( "schemas" );
			}

			// Add common Adaxes types into the specified schemas collection.
			schemas.Add( XmlSerializationHelper.AdaxesCoreSchema );

			return xsdTypeQualifiedName;
		}

		/// <summary>
		/// Serializes the object to XML.
		/// </summary>
		public override void WriteXml( XmlWriter writer )
		{
			if ( writer == null )
			{
				throw new ArgumentNullException( "writer" );
			}

			// Both attributes are written before base.WriteXml, because XmlWriter accepts
			// attributes on the current element only until child content is written.
			XmlSerializationHelper.WriteIntAttribute( writer, attrReportOperation, null,
				(int)reportOperation );
			XmlSerializationHelper.WriteIntAttribute( writer, attrReportType, null,
				(int)reportType );
			base.WriteXml( writer );
		}

		/// <inheritdoc />
		protected override void ReadXmlAttributes( XmlReader reader, object state )
		{
			base.ReadXmlAttributes( reader, state );
			// Both attributes are read as required integers, with the value true passed for that.
			int reportOperationValue = XmlSerializationHelper.ReadIntAttribute( reader,
				attrReportOperation, null, true );
			// The operation integer is checked against its enum before the cast; the report type
			// integer is cast to ADM_PSSREPORTTYPE_ENUM directly.
			ExceptionHelper.ThrowIfValueNotInEnum( typeof(ADM_PSSREPORTOPERATION_ENUM),
				reportOperationValue );
			ReportOperation = (ADM_PSSREPORTOPERATION_ENUM)reportOperationValue;
			int reportTypeValue = XmlSerializationHelper.ReadIntAttribute( reader, attrReportType,
				null, true );
			ReportType = (ADM_PSSREPORTTYPE_ENUM)reportTypeValue;
		}


		#endregion

		#region IPipedAction Members

		/// <inheritdoc />
		public override bool IsOperationOfType( IAdmTop targetObjectArg, string typeArg )
		{
			if ( targetObjectArg == null )
			{
				throw new ArgumentNullException( "targetObjectArg" );
			}

			// Unlike the base check, only the single type for the current operation matches; for
			// example, GETREPORT matches "PWD SELF-SERVICE GET REPORT" but not the reset-cache
			// type. An unknown operation yields an empty string, which matches only an empty
			// typeArg.
			string operationType = GetCurrentOperationType();

			return StringComparer.OrdinalIgnoreCase.Equals( operationType, typeArg );
		}

		#endregion

		#region AdmAction members

		/// <inheritdoc />
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		/// <inheritdoc />
		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		/// <inheritdoc />
		protected override void BuildOperationTypes( IAdmTop targetObject,
			IList<string> operationTypes )
		{
			if ( operationTypes == null )
			{
				throw new ArgumentNullException( "operationTypes" );
			}

			// Exactly one type is listed, and the base implementation is not called.
			string operationType = GetCurrentOperationType();
			operationTypes.Add( operationType );
		}

		/// <inheritdoc />
		protected override object ExecuteAction( IAdmTop targetObject )
		{
			if ( targetObject == null )
			{
				throw new ArgumentNullException( "targetObject" );
			}

			CheckTargetObject( targetObject, true );

			// The target must expose IAdmPasswordSelfServiceStatistics; any other object fails
			// with a cast error naming the full interface name.
			var statisticsTarget = targetObject as IAdmPasswordSelfServiceStatistics;

			if ( statisticsTarget == null )
			{
				throw new InvalidCastException( string.Format( CultureInfo.CurrentCulture,
					Strings.ErrorObjectNotImplementInterfaceTemplate,
					typeof( IAdmPasswordSelfServiceStatistics ).FullName ) );
			}

			switch ( ReportOperation )
			{
				case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_GETREPORT:
					// The report object returned by the target becomes the result of the action.
					return statisticsTarget.GetReport( ReportType );
				case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_RESETCACHE:
					// Only resetting the cache, so nothing to return
					statisticsTarget.ResetReportCache( reportType );
					// The cache reset produces no result, so the caller receives null.
					return null;
				default: // impossible
					return null;
			}
		}

		/// <inheritdoc />
		protected override void BuildOperationDisplayData( BuildDisplayDataContext context )
		{
			// ObjTypeFormat has no meaning since this action doesn't affect any object.
			ExceptionHelper.ThrowIfNull( context, nameof( context ) );
			// The report name is resolved from the report type before the operation is checked,
			// and it fills the single placeholder of either template.
			string reportName = BuildPssReportTask.GetReportName( reportType );
			string template;

			switch ( reportOperation )
			{
				case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_GETREPORT:
					template = ActionNameTemplates.GetPssReportPresentSpecificCapitalized;
					break;
				case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_RESETCACHE:
					template = ActionNameTemplates.ResetPssReportCachePresentSpecificCapitalized;
					break;
				default: // impossible
					// An operation value outside the two known ones shows the not-available text
					// and returns before any template is formatted.
					context.ResultBuilder.SetPrimaryItem( Strings.NotAvailable );
					return;
			}

			string displayName = string.Format( CultureInfo.CurrentCulture, template, reportName );
			context.ResultBuilder.SetPrimaryItem( displayName );
		}

		/// <summary>
		/// Shared by IsOperationOfType and BuildOperationTypes, so the type that is matched and the
		/// type that is listed always come from the same mapping.
		/// </summary>
		private string GetCurrentOperationType()
		{
			switch ( ReportOperation )
			{
				case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_GETREPORT:
					return "pwd self-service get report";
				case ADM_PSSREPORTOPERATION_ENUM.ADM_PSSREPORTOPERATION_RESETCACHE:
					return "pwd self-service reset report cache";
				default:
					// Always provide a value, even if the operation type value is invalid.
					return string.Empty;
			}
		}

		#endregion

		#region Private memebers

		private const string currentVersion = "1.0";
		private const string xsdType = "PasswordSelfServiceReportAction";
		private static readonly XmlQualifiedName xsdTypeQualifiedName
			= new XmlQualifiedName( xsdType, XmlSerializationHelper.AdaxesNamespace );

		private const string attrReportType = "reportType";
		private const string attrReportOperation = "reportOperation";

		/// <summary>
		/// Both fields start at their enums' zero values until they are set by a property or by
		/// ReadXmlAttributes.
		/// </summary>
		private ADM_PSSREPORTTYPE_ENUM reportType;
		private ADM_PSSREPORTOPERATION_ENUM reportOperation;

		#endregion
	}
}
