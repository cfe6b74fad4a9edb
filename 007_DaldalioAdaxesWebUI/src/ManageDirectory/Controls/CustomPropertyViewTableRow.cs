using System;
using Daldalio.Adaxes.Web.UI.Common.Controls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Table row element to be used in property view with 2 columns
	/// (editor name column and property value column).
	/// </summary>
	public class CustomPropertyViewTableRow: TableRow
	{
		#region Private constants
		private const string NameCellCssClass = "nameCell";
		private const string ValueCellCssClass = "valueCell";
		#endregion


		#region Private fields
		private System.Web.UI.WebControls.TableCell propertyNameCell;
		private System.Web.UI.WebControls.TableCell propertyValueCell;
		#endregion


		#region Constructors
		/// <summary>
		/// Initializes a new instance of the CustomPropertyViewTableRow class.
		/// </summary>
		public CustomPropertyViewTableRow()
		{
        }

        /// <summary>
        /// Initializes a new instance of the CustomPropertyViewTableRow class.
        /// </summary>
        /// <param name="title">The title string.</param>
        public CustomPropertyViewTableRow(string title)
        {
            // A null or empty title adds no label, which leaves the name cell empty. Reading
            // PropertyNameCell here builds the child cells inside the constructor.
            if(!String.IsNullOrEmpty(title))
            {
                System.Web.UI.WebControls.Label label = new System.Web.UI.WebControls.Label();
                PropertyNameCell.Controls.Add(label);
                label.Text = title;
            }
        }
        #endregion


        #region CompositeControl methods
        /// <summary>
        /// CreateChildControls override.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.propertyNameCell = new System.Web.UI.WebControls.TableCell();
            Cells.Add(this.propertyNameCell);

            this.propertyNameCell.CssClass = NameCellCssClass;

            this.propertyValueCell = new System.Web.UI.WebControls.TableCell();
            Cells.Add(this.propertyValueCell);

            this.propertyValueCell.CssClass = ValueCellCssClass;
		}
		#endregion


		#region Properties
		/// <summary>
		/// Gets the name table cell.
		/// </summary>
		/// <value>Table cell that displays the name.</value>
		public System.Web.UI.WebControls.TableCell PropertyNameCell
		{
			get
			{
				// EnsureChildControls lets callers, including the constructor, use the cells
				// before the normal control life cycle creates them.
				this.EnsureChildControls();
				return this.propertyNameCell;
			}
		}

		/// <summary>
		/// Gets the value table cell.
		/// </summary>
		/// <value>Table cell that displays the value.</value>
		public System.Web.UI.WebControls.TableCell PropertyValueCell
		{
			get
			{
				this.EnsureChildControls();
				return this.propertyValueCell;
			}
		}


        /// <summary>
        /// Gets or sets the value (editor name) cell CSS class.
        /// </summary>
        public string PropertyNameCellCssClass
        {
            get
            {
                return PropertyNameCell.CssClass;
            }
            set
            {
                // The setter builds the child cells if needed, then overrides the default
                // "nameCell" class.
                PropertyNameCell.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the editor cell CSS class.
        /// </summary>
        public string PropertyValueCellCssClass
        {
            get
            {
                return PropertyValueCell.CssClass;
            }
            set
            {
                // Likewise, this replaces the default "valueCell" class rather than adding to it.
                PropertyValueCell.CssClass = value;
            }
        }
        #endregion
    }
}
