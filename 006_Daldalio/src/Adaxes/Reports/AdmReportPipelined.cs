/*
 * Wraps a non-pipelined report object and exposes its report interfaces. Name, id, enabled state,
 * configuration and category lookups run through AdmReportHelper against this wrapper, while
 * scheduling and pinning calls are forwarded to the wrapped object from AsNonPipelined. Generation
 * builds a start-generation operation, runs it through ExecuteOperation and then reads its result.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Reports
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportPipelined : AdmContainerPipelined, IAdmReport, IAdmReportCategoryQueries,
		IAdmReportPinning
	{
		public AdmReportPipelined(AdmReport nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		public string ReportName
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

		public string ReportId
		{
			get
			{
				return AdmReportHelper.GetId(this);
			}
		}

		public bool Disabled
		{
			get
			{
				return AdmReportHelper.IsDisabled(this);
			}
			set
			{
				// The stored attribute is the inverse of the property, so setting Disabled to true
				// writes false to adm-Enabled.
				Put("adm-Enabled", !value);
			}
		}

		public bool IsScheduledForCurrentUser
		{
			get
			{
				return ((IAdmReport)AsNonPipelined()).IsScheduledForCurrentUser;
			}
		}

		/// <summary>
		/// The operation's Result is read only after ExecuteOperation returns, so the operation has
		/// to be executed before this method returns anything.
		/// </summary>
		public IAdmListItems Generate(IAdmReportArguments argumentsArg)
		{
			var operation = GenerateReportOperation.CreateStartGenerationOperation(this, argumentsArg);

			ExecuteOperation(operation, false);

			return operation.Result;
		}

		public IAdmReportConfiguration GetConfiguration()
		{
			return AdmReportHelper.LoadConfiguration(this);
		}

		public void SetConfiguration(IAdmReportConfiguration configurationArg)
		{
			// A null configuration is rejected here, before AdmReportHelper.SaveConfiguration is
			// called.
			if (configurationArg == null)
			{
				throw new System.ArgumentNullException("configurationArg");
			}

			AdmReportHelper.SaveConfiguration(configurationArg, this);
		}

		public IAdmReportCategory[] Categories
		{
			get
			{
				// The explicit cast to IAdmObject makes the compiler pick the helper overload that
				// takes IAdmObject.
				return AdmReportHelper.GetCategories((IAdmObject)this);
			}
		}

		public string[] CategoryIDs
		{
			get
			{
				return AdmReportHelper.GetCategoryIDs((IAdmObject)this);
			}
		}

		public string[] CategoryGuids
		{
			get
			{
				return AdmReportHelper.GetCategoryGuids((IAdmObject)this);
			}
		}

		/// <summary>
		/// This works like Categories but passes generatorTypeArg to the helper as well.
		/// </summary>
		public IAdmReportCategory[] GetCategories(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg)
		{
			return AdmReportHelper.GetCategories((IAdmObject)this, generatorTypeArg);
		}

		public string[] GetCategoryIDs(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg)
		{
			return AdmReportHelper.GetCategoryIDs((IAdmObject)this, generatorTypeArg);
		}

		public string[] GetCategoryGuids(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg)
		{
			return AdmReportHelper.GetCategoryGuids((IAdmObject)this, generatorTypeArg);
		}

		public bool IsPinned()
		{
			// Pinning state is not read through the helper; it and Pin and Unpin below go to the
			// wrapped object's IAdmReportPinning.
			return ((IAdmReportPinning)AsNonPipelined()).IsPinned();
		}

		public void Pin(string displayNameArg, IAdmReportArguments argumentsArg)
		{
			((IAdmReportPinning)AsNonPipelined()).Pin(displayNameArg, argumentsArg);
		}

		public void Unpin()
		{
			((IAdmReportPinning)AsNonPipelined()).Unpin();
		}
	}
}
