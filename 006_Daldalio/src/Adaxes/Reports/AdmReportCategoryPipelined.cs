using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	/// This implementation is a non-pipelined extension for <see cref="Daldalio.Adaxes.Interop.Adsi.Reports.AdmReportCategory"/> object
	/// </summary>
	[ComVisible(true)]
	public class AdmReportCategoryPipelined : AdmGroupPipelined, IAdmReportCategory
	{
		/// <summary>
		/// Creates a new <see cref="AdmReportCategoryPipelined"/> wrapper object.
		///</summary>
		///<param name="nonPipelinedObject">Non-pipelined wrapped object.</param>
		public AdmReportCategoryPipelined(AdmReportCategory nonPipelinedObject): base(nonPipelinedObject)
		{}

		#region IAdmReportCategory Members

		/// <summary>
		/// Gets or sets the visible name of the report category.
		/// </summary>
		/// <value>The visible name of the report category.</value>
		/// <remarks><para>A name of report category is a pipelined property attribute (<see cref="IADs.Get"/>, <see cref="IADs.Put"/>) for "cn" attribute of 'adm-ReportCategory' class.</para>
		/// <para>A property content is checked as Valid Directory String as per LDAP standard.</para></remarks>
		public string CategoryName
		{
			get
			{
				// The name is read through the shared report helper, which is handed this wrapper
				// instead of calling Get on the "cn" attribute directly.
				return AdmReportHelper.GetName(this);
			}
			set
			{
				// Writing goes through the same helper, so any check the helper applies to the
				// name also runs here before the value reaches the object.
				AdmReportHelper.SetName(this, value);
			}
		}

		/// <summary>
		/// Gets the identifier of the report category.
		/// </summary>
		/// <value>Read-only report category identifier.</value>
		public string CategoryId
		{
			get
			{
				// The identifier has no setter; it is only derived by the helper from this
				// wrapper.
				return AdmReportHelper.GetId(this);
			}
		}

		/// <summary>
		/// Gets or sets the category identifying icon color.
		/// </summary>
		/// <value>RGB color code for report category.</value>
		/// <remarks><para>A Color property is a pipelined property attribute (<see cref="IADs.Get"/>, <see cref="IADs.Put"/>) for "adm-Color" attribute of 'adm-ReportCategory' class.</para>
		/// <para>A property content is checked to be not equal to <see cref="F:Daldalio.Adaxes.Adsi.Constants.NotSet"/> value.</para></remarks>
		public int Color
		{
			get
			{
				// Reading goes through the helper while writing below calls Put directly, so the
				// two paths can differ in how an unset colour is handled.
				return AdmReportHelper.GetReportCategoryColor(this);
			}
			set
			{
				// Stored as a plain integer with no range check here, so any int value reaches
				// "adm-Color" unchanged.
				Put("adm-Color", value);
			}
		}

		/// <summary>
		/// Retrieves a list of objects assigned to the report category.
		/// </summary>
		/// <param name="assigneeTypeArg">A report category assignee type. </param>
		/// <returns>An array of assigned objects (if any) as IAdmTop interfaces.</returns>
		public IAdmTop[] GetAssignedObjects(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
		{
			// All four assignment queries pass the same assignee type straight through to the
			// helper; this wrapper adds no filtering of its own.
			return AdmReportHelper.GetObjectsAssignedToCategory(this, assigneeTypeArg);
		}

		/// <summary>
		/// Retrieves a list of IDs of objects assigned to the report category.
		/// </summary>
		/// <param name="assigneeTypeArg">A report category assignee type. </param>
		/// <returns>An array of assigned object IDs (if any) as strings.</returns>
		public string[] GetAssignedObjectIDs(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
		{
			return AdmReportHelper.GetObjectIDsAssignedToCategory(this, assigneeTypeArg);
		}

		/// <summary>
		/// Retrieves a list of guids of objects assigned to the report category.
		/// </summary>
		/// <param name="assigneeTypeArg">A report category assignee type. </param>
		/// <returns>An array of assigned object guids (if any) as strings.</returns>
		public string[] GetAssignedObjectGuids(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
		{
			return AdmReportHelper.GetObjectGuidsAssignedToCategory(this, assigneeTypeArg);
		}

		/// <summary>
		/// Retrieves a number of objects assigned to the report category.
		/// </summary>
		/// <param name="assigneeTypeArg">A report category assignee type. </param>
		/// <returns>A number of assigned objects to the report category as integer.</returns>
		public int GetAssignedObjectCount(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
		{
			// The helper's name is spelled "Ge" here and must stay so to match that helper.
			return AdmReportHelper.GeCountOfObjectsAssignedToCategory(this, assigneeTypeArg);
		}

		#endregion
	}
}
