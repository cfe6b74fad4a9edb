/*
 * Represents one scheduled report entry stored as a directory object, through a non-pipelined
 * class and a pipelined wrapper that implement the same interface. Both classes route report data
 * and recipient scope through AdmReportScheduledTaskHelper, passing themselves so the helper works
 * on the matching view. The recipient check runs only in the non-pipelined class, and the wrapper
 * forwards to it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using PipelinedManager = Daldalio.Adaxes.Adsi.Utils.AdsiHelper;


namespace Daldalio.Adaxes.Reports.Schedule
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;
	[DirectoryObjectType("adm-ScheduledReportInfo")]
	public class AdmScheduledReportItem : AdmContainer, Adsi.Reports.Schedule.IAdmScheduledReportItem
	{
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

		#region Constructor
        public AdmScheduledReportItem()
            : base()
        {
        }

        public AdmScheduledReportItem(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }
        #endregion Constructor
	        
        #region IAdmScheduledReportItem Members

        /// <summary>
        /// Reads and writes the scheduled report data through the helper, passing this
        /// non-pipelined object.
        /// </summary>
        public Adsi.Reports.Schedule.IAdmScheduledReportData ReportData
        {
            get
            {
                return AdmReportScheduledTaskHelper.GetScheduledReportData(this);
            }
            set
            {
                AdmReportScheduledTaskHelper.SetScheduledReportData(this, value);
            }
        }

        public Adsi.IAdmCollection ActivityScopeItems
        {
            get
            {
                return AdmReportScheduledTaskHelper.CreateReportRecipientsScope(this);
            }
        }

        /// <summary>
        /// Checks membership against the strings stored in adm-ActivityScopeItems; an item without
        /// that property has no recipients, so the answer is false.
        /// </summary>
        public bool IsRecipient(Adsi.IAdmTop userArg)
        {
            if (userArg == null)
                throw new ArgumentNullException("userArg");

            string[] scopeItems;
            try
            {
                scopeItems = AdsiConvert.ToArray<string>(
                    this.GetEx("adm-ActivityScopeItems"));
            }
            catch (COMException e)
            {
                // Only the property-not-found error is treated as having no recipients; any other
                // COM error propagates to the caller.
                if (e.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
                    return false;
                throw;
            }

            // The scope item strings are used as a collection to build the scope, which then tests
            // the user.
            Daldalio.Adaxes.Adsi.ActivityScope.ActivityScope scope = new Daldalio.Adaxes.Adsi.ActivityScope.ActivityScope((ICollection<string>)scopeItems);
            return scope.IsInScope(userArg);
        }

        public object CreateRecipientSearcher()
        {
            return AdmReportScheduledTaskHelper.CreateActivityScopeSearcher(this);
        }
        
        #endregion IAdmScheduledReportItem Members

		#region AdmObject overrides
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }
		#endregion AdmObject overrides
		
		#region Static
		/// <summary>
		/// Shared by all instances, this links the object type to its pipelined class and to the
		/// COM interface it exposes.
		/// </summary>
		static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmScheduledReportItemPipelined),
			typeof(Adsi.Reports.Schedule.IAdmScheduledReportItem));
		#endregion Static

		/// <summary>
		/// Supplies the wrapper used for the pipelined view of this item.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmScheduledReportItemPipelined(this);
		}
	}

	[ComVisible(true)]
	public class AdmScheduledReportItemPipelined : AdmContainerPipelined, Adsi.Reports.Schedule.IAdmScheduledReportItem
	{
		public AdmScheduledReportItemPipelined(AdmScheduledReportItem nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

        #region IAdmScheduledReportItem Members
        
        public Adsi.Reports.Schedule.IAdmScheduledReportData ReportData
        {
            get
            {
                return AdmReportScheduledTaskHelper.GetScheduledReportData(this);
            }
            set
            {
                AdmReportScheduledTaskHelper.SetScheduledReportData(this, value);
            }
        }

        public Adsi.IAdmCollection ActivityScopeItems
        {
            get
            {
                return AdmReportScheduledTaskHelper.CreateReportRecipientsScope(this);
            }
        }

        /// <summary>
        /// Delegates to the non-pipelined object so the scope check has a single implementation.
        /// </summary>
        public bool IsRecipient(Adsi.IAdmTop userArg)
        {
            return ((Adsi.Reports.Schedule.IAdmScheduledReportItem)NonPipelinedObject).IsRecipient(userArg);
        }

        public object CreateRecipientSearcher()
        {
            DirectorySearcher searcher = AdmReportScheduledTaskHelper
                .CreateActivityScopeSearcher(this);

            // The helper's searcher is not returned directly; its search parameters and client
            // context are copied into a pipelined searcher.
            return new AdmDirectorySearchPipelined(searcher.SearchParameters,
                searcher.ClientContext);
        }

        #endregion IAdmScheduledReportItem Members
	}	
}
