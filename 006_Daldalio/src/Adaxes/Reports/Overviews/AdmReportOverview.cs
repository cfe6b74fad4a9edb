/*
 * Exposes a report overview directory object through typed properties that read and write its
 * attributes by way of AdmReportHelper, with the main, sidebar and related report lists each kept
 * in its own attribute. Work that must run on the server goes through an
 * AdmReportOverviewPipelined counterpart, which CreatePipelinedObject builds and the static type
 * info names. Creating the object adds a fresh GUID as adm-ObjectID when the caller supplied none.
 * Deleting it first has ReportCategoriesRestorer save the category membership, and a later restore
 * notification has a new restorer put it back and raise each warning as an execution event.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using IAdmReportCategory=Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportCategory;

namespace Daldalio.Adaxes.Reports.Overviews
{
	/// <summary>
	/// Represents an Adaxes report overview.
	/// </summary>
	// Adaxes object: Report Overview
	[DirectoryObjectType("adm-ReportOverview")]
	public class AdmReportOverview : AdmContainer, IAdmReportOverview
	{
		#region Construction.

		public AdmReportOverview()
		{
		}

		/// <summary>
		/// Initializes an instance of the AdmReportOverview class.
		/// </summary>
		public AdmReportOverview(AdmObjectInfo objectInfo, Daldalio.Adaxes.Adsi.Search.AdmSearchResult entry) : base(objectInfo, entry)
		{
		}

		#endregion Construction.

		#region Properties.

		// Adaxes property: Name
		// ADSI emulated property
		public string OverviewName
		{
			get
			{
				return AdmReportHelper.GetName(this);
			}
			set
			{
				AdmReportHelper.SetName(this, value);
			}
		}

		public string OverviewId
		{
			get
			{
				return AdmReportHelper.GetId(this);
			}
		}

		public IAdmReportOverviewItem[] MainReports
		{
			get
			{
				return AdmReportHelper.GetOverviewItems(this, "adm-ReportOverviewMainReports", true);
			}
			set
			{
				AdmReportHelper.SetOverviewItems(this, "adm-ReportOverviewMainReports", value);
			}
		}

		public IAdmReportOverviewItem[] SidebarReports
		{
			get 
			{ 
				return AdmReportHelper.GetOverviewItems(this, "adm-ReportOverviewSidebarReports", true);  
			}
			set
			{
				AdmReportHelper.SetOverviewItems(this, "adm-ReportOverviewSidebarReports", value);
			}
		}

		public IAdmReportOverviewItem[] RelatedReports
		{
			get 
			{ 
				return AdmReportHelper.GetOverviewItems(this, "adm-ReportOverviewRelatedReports", true);  
			}
			set
			{
				AdmReportHelper.SetOverviewItems(this, "adm-ReportOverviewRelatedReports", value);
			}
		}

		// Adaxes property: Disabled
		// ADSI emulated property: adm-Enabled
		public bool Disabled
		{
			get
			{
				return AdmReportHelper.IsDisabled(this);
			}
			set
			{
				// Stored inverted: setting Disabled to true writes false to adm-Enabled, and
				// setting it to false writes true.
				Put("adm-Enabled", !value);
			}
		}

		public IAdmReportCategory[] Categories
		{
			get
			{
				return AdmReportHelper.GetCategories(this);
			}
		}

		public string[] CategoryIDs
		{
			get
			{
				return AdmReportHelper.GetCategoryIDs(this);
			}
		}

		public string[] CategoryGuids
		{
			get
			{
				return AdmReportHelper.GetCategoryGuids(this);
			}
		}

		#endregion Properties.

		#region Methods.

	    /// <summary>
	    /// Creates a new object property builder that can be used to initialize or modify report overview properties in atomic way. This method is designed for usage with the CreateObject() method.
	    /// </summary>
	    public IAdmReportOverviewBuilder CreateBuilder()
	    {
	        // The builder keeps this object and reads MainReports or SidebarReports from it only
	        // when an item builder for that list is first requested, then reuses that array.
	        return new AdmReportOverviewBuilder(this);
	    }

	    #endregion Methods.

		#region Private area.

	    /// <summary>
	    /// Shared by all instances; names the pipelined class and the interface, and is what
	    /// ObjectTypeInfo returns.
	    /// </summary>
	    private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
	        typeof (AdmReportOverviewPipelined),
	        typeof (IAdmReportOverview));

	    /// <summary>
	    /// One handler collection shared by all instances, appended after the base handlers in
	    /// AddCustomPropertyHandlers.
	    /// </summary>
	    private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
	        new CustomPropertyHandlerCollection(new CustomPropertyHandler[] { new ReportGenerationEffectiveRolesPropertyHandler() });

	    /// <summary>
		/// Returns AdmObjectTypeInfo of the object represented by this client-side instance.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return objectTypeInfo;
			}
		}

		/// <summary>
		/// Creates an object that will work on the Adaxes server.
		/// </summary>
		/// <returns></returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmReportOverviewPipelined(this);
		}

		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			// A GUID is generated only when the caller left adm-ObjectID out of the write set, so
			// an explicit ID is kept; the 16 GUID bytes go in as an octet string with an update
			// operation, which replaces any existing value.
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ObjectID"))
			{
				var admObjectIDProperty = new PropertyModification(
					"adm-ObjectID", Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_OCTET_STRING, 
					Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, 
					new object[] { Guid.NewGuid().ToByteArray() });
				writePropertiesContext.PropertiesToWrite.Add("adm-ObjectID", admObjectIDProperty);
			}

			// Runs after the ID is added, so the base creation writes it together with the other
			// properties.
			base.CreateObject(writePropertiesContext);
		}

		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);

			handlers.Add(customPropertyHandlers);
		}

		protected override void DeleteEntry(bool deleteSubtree)
		{
			// The categories are saved before the base deletion runs, so the save happens while
			// the entry is still in place.
			var restorer = new ReportCategoriesRestorer(this);
			restorer.SaveCategories();

			base.DeleteEntry(deleteSubtree);
		}

		internal override void NotifyRestoreComplete(RestoreObjectArgs args)
		{
			// Base restore handling runs first; a new restorer then puts the categories back,
			// separate from the instance used at deletion.
			base.NotifyRestoreComplete(args);

			var restorer = new ReportCategoriesRestorer(this);
			restorer.RestoreCategories();

			var warnings = restorer.GetWarnings();
			// A null warning list means nothing to report; otherwise each warning becomes a
			// warning log entry with no source and is raised as its own execution event.
			if (warnings != null)
			{
				foreach (var warning in warnings)
				{
					var logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, warning, null/*source*/);
					OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
				}
			}
		}
		#endregion Private area.
	}
}
