/*
 * Column adapter for directory attributes that the provider does not route to the name, DN or
 * binary adapters. It stores the schema syntax and uses it to map the list view column type and to
 * build the ColumnInfo it returns to its base class.
 */
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    /// <exclude/>
    [ServiceRegistration]
    public class ListViewDirectoryPropertyColumnAdapter : ColumnValueProcessorListViewColumnAdapter
    {
        private readonly SyntaxType syntaxType;

        public ListViewDirectoryPropertyColumnAdapter(
            string columnName, SyntaxType syntaxType, ListViewColumnAdapterContext context)
            : base(columnName, context)
        {
            this.syntaxType = syntaxType;
        }

        #region ListViewColumnAdapter Members

        public override ListViewColumnType ColumnType
        {
            get { return ListViewColumnAdapter.ToColumnType(this.syntaxType); }
        }

        protected override ColumnInfo CreateColumnInfo()
        {
            return new ColumnInfo(ColumnName, syntaxType);
        }

        #endregion ListViewColumnAdapter Members
    }
}
