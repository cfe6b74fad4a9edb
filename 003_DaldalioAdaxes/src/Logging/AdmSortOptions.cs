using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// This class is to store the sorting parameters for the log records.
	/// </summary>
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("D51DC744-1AF7-41A8-81D2-22C2EBE1FE35")]
	[System.Runtime.InteropServices.ProgId("Adaxes.AdmSortOptions")]
	public class AdmSortOptions : IAdmSortOptions
	{
		private ADM_SORTDIRECTION_ENUM direction;
		private ADM_SORTPROPERTYNAME_ENUM propertyName;

		/// <summary>
		/// Initializes a new instance of <see cref="AdmSortOptions"/>.
		/// </summary>
		public AdmSortOptions()
		{
			// By default, newest records come first: sorted by time, descending.
			propertyName = ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_TIME;
			direction = ADM_SORTDIRECTION_ENUM.ADM_SORTDIRECTION_DESCENDING;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="AdmSortOptions"/>.
		/// </summary>
		/// <param name="propertyName">The name of the property to sort by.</param>
		/// <param name="direction">The sorting direction.</param>
		public AdmSortOptions(ADM_SORTPROPERTYNAME_ENUM propertyName, ADM_SORTDIRECTION_ENUM direction)
		{
			this.propertyName = propertyName;
			this.direction = direction;
		}

		#region IAdmSortOptions Members

		/// <summary>
		/// The sorting direction.
		/// </summary>
		public ADM_SORTDIRECTION_ENUM Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}

		/// <summary>
		/// The name of the property to sort by.
		/// </summary>
		public ADM_SORTPROPERTYNAME_ENUM PropertyName
		{
			get { return this.propertyName; }
			set { this.propertyName = value; }
		}

		#endregion
	}
}
