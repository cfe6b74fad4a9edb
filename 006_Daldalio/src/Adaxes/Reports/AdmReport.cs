using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;

using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Reports
{
	[DirectoryObjectType("adm-Report")]
	public class AdmReport : AdmContainer, IAdmReport, IAdmReportCategoryQueries, IAdmReportPinning {
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmReportPipelined), typeof(IAdmReport));

		private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
			new CustomPropertyHandlerCollection(
				new ReportGenerationEffectiveRolesPropertyHandler()
			);

		public AdmReport() : base() { }

		public AdmReport(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry) { }

		#region IAdmReport Members

		public string ReportName {
			get {
				return AdmReportHelper.GetName(this);
			}
			set {
				AdmReportHelper.SetName(this, value);
			}
		}
		
		public string ReportId {
			get {
				return AdmReportHelper.GetId(this);
			}
		}

		public bool Disabled {
			get {
				return AdmReportHelper.IsDisabled(this);
			}
			// The stored attribute is adm-Enabled, so the value written is the opposite of
			// Disabled.
			set { Put("adm-Enabled", !value); }	// Yes, inverse.
		}

		/// <summary>
		/// Throws if the configuration has no generator or its generator does not implement
		/// IReportGenerator.
		/// </summary>
		public IAdmListItems Generate(IAdmReportArguments argumentsArg) {
			var configuration = this.GetConfiguration();
			if (configuration.Generator == null) {
				throw new InvalidOperationException(ReportStrings.ErrorReportGeneratorNotDefined);
			}

			var generator = configuration.Generator as IReportGenerator;
			if (generator == null) {
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportGeneratorTemplate, typeof(IReportGenerator)));
			}

			return generator.Generate(argumentsArg);
		}

		public IAdmReportConfiguration GetConfiguration() {
			return AdmReportHelper.LoadConfiguration(this);
		}

		public void SetConfiguration(IAdmReportConfiguration configurationArg) {
			if (configurationArg == null) {
				throw new ArgumentNullException("configurationArg");
			}

			AdmReportHelper.SaveConfiguration(configurationArg, this);
		}

		public bool IsScheduledForCurrentUser {
			get {
				return AdmReportHelper.IsScheduledForCurrentUser(this);
			}
		}

		/// <summary>
		/// Gets an array containing <see cref="IAdmReportCategory"/> objects, which are assigned to the report.
		/// </summary>
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='P:Daldalio.Adaxes.Adsi.Reports.AdmReport.CategoriesArg']/permissions/*" />
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='P:Daldalio.Adaxes.Adsi.Reports.AdmReport.CategoriesArg']/remarks/*" />
		/// <version updated="6.0" changeType="update"/>
		public IAdmReportCategory[] Categories {
			get {
				return AdmReportHelper.GetCategories(this);
			}
		}

		/// <summary>
		/// Gets an array containing IDs of categories, which are assigned to the report.
		/// </summary>
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='P:Daldalio.Adaxes.Adsi.Reports.AdmReport.CategoryIdsArg']/permissions/*" />
		/// <version updated="6.0" changeType="update"/>
		public string[] CategoryIDs {
			get {
				return AdmReportHelper.GetCategoryIDs(this);
			}
		}

		/// <summary>
		/// Gets an array containing GUIDs of categories, which are assigned to the report.
		/// </summary>
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='P:Daldalio.Adaxes.Adsi.Reports.AdmReport.CategoryGuidsArg']/permissions/*" />
		/// <version updated="8.0" changeType="add" />
		public string[] CategoryGuids {
			get {
				return AdmReportHelper.GetCategoryGuids(this);
			}
		}

		/// <summary>
		/// Returns an array containing <see cref="IAdmReportCategory"/> objects, which are assigned to the report and match the specified report generator type.
		/// </summary>
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='M:Daldalio.Adaxes.Adsi.Reports.AdmReport.GetCategories(Daldalio.Adaxes.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM)']/permissions/*" />
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='M:Daldalio.Adaxes.Adsi.Reports.AdmReport.GetCategories(Daldalio.Adaxes.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM)']/param[@name='generatorTypeArg']" />
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='M:Daldalio.Adaxes.Adsi.Reports.AdmReport.GetCategories(Daldalio.Adaxes.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM)']/returns" />
		/// <version updated="6.0" changeType="update"/>
		public IAdmReportCategory[] GetCategories(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg) {
			return AdmReportHelper.GetCategories(this, generatorTypeArg);
		}

		/// <summary>
		/// Returns an array containing IDs of categories, which are assigned to the report and match the specified report generator type.
		/// </summary>
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='M:Daldalio.Adaxes.Adsi.Reports.AdmReport.GetCategoryIDs(Daldalio.Adaxes.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM)']/permissions/*" />
		/// <version updated="6.0" changeType="update"/>
		public string[] GetCategoryIDs(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg) {
			return AdmReportHelper.GetCategoryIDs(this, generatorTypeArg);
		}

		/// <summary>
		/// Returns an array containing GUIDs of categories, which are assigned to the report and match the specified report generator type.
		/// </summary>
		/// <include file="../Help/DocHelp.Adsi.Reports.xml" path="doc/members/member[@name='M:Daldalio.Adaxes.Adsi.Reports.AdmReport.GetCategoryGuids(Daldalio.Adaxes.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM)']/permissions/*" />
		/// <version updated="8.0" changeType="add" />
		public string[] GetCategoryGuids(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg) {
			return AdmReportHelper.GetCategoryGuids(this, generatorTypeArg);
		}

		#endregion

		#region IAdmReportPinning Members

		public bool IsPinned() {
			return AdmPinnedReportsHelper.IsPinned(this);
		}

		public void Pin(string displayNameArg, IAdmReportArguments argumentsArg) {
			AdmPinnedReportsHelper.PinReport(this, displayNameArg, argumentsArg);
		}

		public void Unpin() {
			AdmPinnedReportsHelper.UnpinReport(this);
		}

		#endregion

		#region Overridden AdmObject Members

		public override AdmObjectTypeInfo ObjectTypeInfo {
			get {
				return objectTypeInfo;
			}
		}

		protected override AdmObjectPipelined CreatePipelinedObject() {
			return new AdmReportPipelined(this);
		}

		/// <summary>
		/// A caller-supplied adm-ObjectID is kept; only when none is given is a random one added,
		/// so every created report has an ID that pins can refer to.
		/// </summary>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext) {
			if (writePropertiesContext == null) {
				throw new ArgumentNullException("writePropertiesContext");
			}

			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ObjectID")) {
				// Set random guid.
				var objectIdProperty = new PropertyModification("adm-ObjectID",
					Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					new object[] { System.Guid.NewGuid().ToByteArray() }
				);

				writePropertiesContext.PropertiesToWrite.Add("adm-ObjectID", objectIdProperty);
			}

			base.CreateObject(writePropertiesContext);
		}

		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers) {
			base.AddCustomPropertyHandlers(handlers);

			handlers.Add(customPropertyHandlers);
		}

		/// <summary>
		/// Categories are saved before the entry is deleted, because afterwards the report can no
		/// longer be read to record them.
		/// </summary>
		protected override void DeleteEntry(bool deleteSubtree) {
			var categoriesRestorer = new ReportCategoriesRestorer(this);
			categoriesRestorer.SaveCategories();

			base.DeleteEntry(deleteSubtree);
		}
		
		/// <summary>
		/// The base restore runs first so the report exists again before its categories are put
		/// back.
		/// </summary>
		internal override void NotifyRestoreComplete(RestoreObjectArgs args) {
			base.NotifyRestoreComplete(args);

			var categoriesRestorer = new ReportCategoriesRestorer(this);
			categoriesRestorer.RestoreCategories();

			// Categories that cannot be restored do not fail the restore; each problem is reported
			// as a warning log entry.
			var warnings = categoriesRestorer.GetWarnings();
			if (warnings != null) {
				foreach (var message in warnings) {
					var logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, message, null);
					OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
				}
			}
		}

		#endregion
	}
}
