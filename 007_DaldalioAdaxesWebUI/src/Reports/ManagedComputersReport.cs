using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Provides info about computer objects with set "Managed By" values
	/// </summary>
	public class ManagedComputersReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.ManagedComputersDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.ManagedComputers; }
		}

		/// <summary>
		/// See <see cref="Report.OptionsSpecificDescription"/>.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get { return Description; }
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.InitDirectoryGridView"/>.
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
				throw new ArgumentNullException("gridView");

			StringBuilder builder = new StringBuilder();

			// Lists computer accounts that have any "Managed By" value.
			builder.Append("(&");
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Computer));
			// The bit match on sAMAccountType keeps only accounts of the Net type.
			builder.Append(
				FilterBuilder.CreateBitAndMatch(
					AttributeNames.SamAccountType, Interop.SAM_OBJECTS.SAM_MACHINE_ACCOUNT));
			// The presence test is written by hand rather than through FilterBuilder.
			builder.Append(
				"(" + AttributeNames.ManagedBy + "=*)");

			builder.Append(")");

			gridView.SearchFilter = builder.ToString();			
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		#endregion
	}
}
