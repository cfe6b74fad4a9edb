namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    
    /// <summary>
    /// Represents typed parameters required to fetch grid data items.
    /// </summary>
    public sealed class FetchGridDataItemsPagingInfo
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:FetchGridDataItemsPagingInfo"/> class.
        /// </summary>
        /// <param name="firstRowIndex">The first row index.</param>
        /// <param name="rowCount">The row count.</param>
        /// <param name="maxRequiredRowIndex">The max required row index.</param>
        public FetchGridDataItemsPagingInfo(int firstRowIndex, int rowCount, int maxRequiredRowIndex)
        {
            this.firstRowIndex = firstRowIndex;
            this.rowCount = rowCount;
            this.maxRequiredRowIndex = maxRequiredRowIndex;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            
            FetchGridDataItemsPagingInfo _obj = obj as FetchGridDataItemsPagingInfo;
            if (_obj == null)
            {
                return false;
            }

            // TotalRowCount is mutable but still takes part in equality and in the hash, so
            // changing it after the object is used as a key breaks the lookup.
            return
                this.FirstRowIndex == _obj.FirstRowIndex &&
                this.RowCount == _obj.RowCount &&
                this.MaxRequiredRowIndex == _obj.MaxRequiredRowIndex &&
                this.TotalRowCount == _obj.TotalRowCount;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // XOR of the four values; for example 0, 10, 9, 0 gives 3. Different tuples can share
            // a hash, and Equals tells them apart.
            return this.FirstRowIndex ^ this.RowCount ^ this.MaxRequiredRowIndex ^ this.TotalRowCount;
        }
        #endregion

        #region Public Properties
        /// <summary>Gets a value indicating the index of the first row that have to be loaded from directory.</summary>
        public int FirstRowIndex
        {
            get { return this.firstRowIndex; }
        }

        /// <summary>Gets a value indicating the number of required rows.</summary>
        public int RowCount
        {
            get { return this.rowCount; }
        }

        /// <summary>Gets a value indicating the index of the last row that have to be loaded from directory.</summary>
        public int MaxRequiredRowIndex
        {
            get { return this.maxRequiredRowIndex; }
        }

        /// <summary>Gets or sets a value indicating the total row count.</summary>
        /// <remarks><para>
        /// This property used in two cases: for return value (set in the operation) 
        /// and for parameter supply (get the operation). 
        /// In the second case - the value can be partially correct.
        /// If value is less than exist rows count - other rows will not be shown.</para></remarks>
        public int TotalRowCount
        {
            get { return this.totalRowCount; }
            set { this.totalRowCount = value; }
        }

        #endregion

        #region Private Fields
        /// <summary>Index of the first row that have to be loaded from directory.</summary>
        private readonly int firstRowIndex;

        /// <summary>Count of the rows that need to be shown.</summary>
        private readonly int rowCount;

        /// <summary>Index of the last row that have to be loaded from directory.</summary>
        private readonly int maxRequiredRowIndex;

        /// <summary>Count of the rows.</summary>
        private int totalRowCount;
        #endregion
    }
    
    /// <summary>
    /// Represents additional params to fetch data items.
    /// </summary>
    public sealed class FetchGridDataItemsParams
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:FetchGridDataItemsParams"/> class.
        /// </summary>
        /// <param name="requiredFieldNames">Required field for loading the grid view data.</param>
        /// <param name="sortExpression">Sort expression for sorting.</param>
        /// <param name="sortDirection">Sort direction for sorting.</param>
        public FetchGridDataItemsParams(ICollection<string> requiredFieldNames, string sortExpression, SortDirection sortDirection)
            : this(null, requiredFieldNames, sortExpression, sortDirection)
        {
        }
                       
        /// <summary>
        /// Initializes a new instance of the <see cref="T:FetchGridDataItemsParams"/> class.
        /// </summary>
        /// <param name="pagingInfo">The paging info.</param>
        /// <param name="requiredFieldNames">Required field for loading the grid view data.</param>
        /// <param name="sortExpression">Sort expression for sorting.</param>
        /// <param name="sortDirection">Sort direction for sorting.</param>
        public FetchGridDataItemsParams(FetchGridDataItemsPagingInfo pagingInfo, ICollection<string> requiredFieldNames, string sortExpression, SortDirection sortDirection)
        {
            // pagingInfo may be null, as the shorter constructor passes it; callers have to handle
            // that case.
            this.pagingInfo = pagingInfo;
            this.requiredFieldNames = requiredFieldNames;
            this.sortExpression = sortExpression;
            this.sortDirection = sortDirection;
        }
        #endregion

        #region Public Properties

        /// <summary>Gets or sets a value indicating whether need to cancel loading data on a next page.</summary>
        public bool CancelIfOperationLeft
        {
            get { return this.cancelIfOperationLeft; }
            set { this.cancelIfOperationLeft = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether need to fetch data items only for selected rows.
        /// </summary>
        public bool FetchOnlySelectedItems
        {
            get { return this.fetchOnlySelectedItems; }
            set { this.fetchOnlySelectedItems = value; }
        }

        /// <summary>
        /// Gets or sets a paging information.
        /// </summary>
        public FetchGridDataItemsPagingInfo PagingInfo
        {
            get { return this.pagingInfo; }
            set { this.pagingInfo = value; }
        }

        /// <summary>
        /// Gets a collection of field names required to fetch.
        /// </summary>
        public ICollection<string> RequiredFieldNames
        {
            get { return this.requiredFieldNames; }
        }

        /// <summary>Gets a value indicating the name of the field that is used for sorting.</summary>
        public string SortExpression
        {
            get { return this.sortExpression; }
        }

        /// <summary>
        /// Gets a value indicating the sort direction that is used for sorting.
        /// </summary>
        public SortDirection SortDirection
        {
            get { return this.sortDirection; }
        }
        #endregion

        #region Private Fields
        /// <summary>If true operation will be canceled at the current page.</summary>
        private bool cancelIfOperationLeft;
        
        /// <summary>
        /// The paging information.
        /// </summary>
        private FetchGridDataItemsPagingInfo pagingInfo;
        
        /// <summary>
        /// Required grid view field names.
        /// </summary>
        private readonly ICollection<string> requiredFieldNames;
        
        /// <summary>
        /// Sort expression.
        /// </summary>
        private readonly string sortExpression;
        
        /// <summary>
        /// Sort direction.
        /// </summary>
        private readonly SortDirection sortDirection;

        /// <summary>
        /// Indicates whether need only loading selected objects.
        /// If true only loading selected objects; otherwise loading all objects (with page limit).
        /// Current value is set only for operation after initial values.
        /// </summary>
        private bool fetchOnlySelectedItems;
        #endregion
    }
}
