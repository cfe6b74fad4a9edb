namespace Daldalio.Adaxes.Web.Core.ListView
{
    /// <summary>
    /// The list-view result value, which represents all values of an object attibute. 
    /// The value consists of the first <see cref="FirstValuesMaxCount">several values</see>, 
    /// the <see cref="TotalCount">total amount</see> of values, and the 
    /// <see cref="IsPartial">flag</see>, which indicates whether all object's values were get. 
    /// <para>
    /// This value is used to display values in the list view, where not all values 
    /// can be shown (e.g. for multi-valued attributes, when there are several values). 
    /// </para> 
    /// </summary>
    public class ListViewMultiValues
    {
        /// <summary>
        /// The maximum amount of values, which is used to display first values of a list-view cell.
        /// </summary>
        public const int FirstValuesMaxCount = 3;

        /// <summary>
        /// Upper bound on how many values are read for one multi-valued cell; with more values the
        /// result is marked partial and TotalCount reflects at most the values read.
        /// </summary>
        public const int PartialResultLimit = 1000;

        /// <summary>
        /// Gets or sets the first values.
        /// </summary>
        /// <value>The first values.</value>
        public object[] FirstValues { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        /// <value>The total count.</value>
        public int TotalCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance represents incompleted (partial) result.
        /// </summary>
        /// <value><c>true</c> if this instance is partial; otherwise, <c>false</c>.</value>
        public bool IsPartial { get; set; }
    }
}
