using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Encapsulates data of a custom column used by an AD report generator.
	/// </summary>
	public class ReportCustomColumn
	{
		#region Fields

		private string id;
		private string displayName;
		private ADM_REPORTCUSTOMCOLUMNTYPE_ENUM type;
		private IAdmReportCustomColumn rawColumn;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="rawColumn">
		/// A raw custom column object. Cannot be null.
		/// </param>
		/// <exception cref="System.ArgumentNullException">
		/// If the column object is null.
		/// </exception>
		public ReportCustomColumn(IAdmReportCustomColumn rawColumn)
		{
			if (rawColumn == null)
				throw new System.ArgumentNullException("rawColumn");

			// The raw column is kept for GetRawColumn; id, display name and type are read once
			// here, so later changes to the raw column are not reflected by these properties.
			this.rawColumn = rawColumn;
			this.id = rawColumn.ID;
			this.displayName = rawColumn.DisplayName;
			this.type = rawColumn.Type;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets the column id.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Gets the column display name.
		/// </summary>
		public string DisplayName
		{
			get { return displayName; }
		}

		/// <summary>
		/// Gets the column type.
		/// </summary>
		public ADM_REPORTCUSTOMCOLUMNTYPE_ENUM Type
		{
			get { return type; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Exposes the raw COM column for code inside this assembly, typed as object.
		/// </summary>
		internal object GetRawColumn()
		{
			return rawColumn;
		}

		#endregion Methods
	}
}
