namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Web.UI.Core;

    /// <summary>
    /// Template of the grid columns.
    /// </summary>
    public sealed class GridTemplateColumn : TemplateField, IGridColumn
    {
        /// <summary>
        /// View state accessor instance for convenient work with view state.
        /// </summary>
        private ViewStateAccessor viewStateAccessor;

        /// <summary>
        /// Gets the client parameters.
        /// </summary>
        /// <value>The client parameters.</value>
        public IDictionary<string, object> ClientParameters
        {
            // Only the name is passed to the client, because template content is rendered on the
            // server.
            get
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                parameters.Add("name", Name);

                return parameters;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether
        /// this column is optional and may be dynamically chosen
        /// to be visible or not.
        /// <para>
        /// Initial value: false.
        /// </para>
        /// </summary>
        /// <value>
        /// <c>true</c> if this column may be shown or hidden on the client; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelective
        {
            get
            {
                return ViewStateAccessor.GetValue<bool>("IsSelective", false);
            }
            set
            {
                if (IsSelective != value)
                {
                    ViewStateAccessor.SetValue<bool>("IsSelective", value);
                    OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>The name of the column.</value>
        public string Name
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("Name", string.Empty);
            }
            set
            {
                if (Name != value)
                {
                    ViewStateAccessor.SetValue<string>("Name", value);
                    OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation; it returns the array stored in view state as it is.
        /// </summary>
        string[] IGridColumn.GetRequiredProperties()
        {
            return RequiredProperties;
        }

        /// <summary>
        /// Gets or sets the title of the column.
        /// </summary>
        /// <value>The title of the column.</value>
        public string Title
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("Title", string.Empty);
            }
            set
            {
                if (Title != value)
                {
                    ViewStateAccessor.SetValue<string>("Title", value);
                    OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets how wide (relative to other columns) this column should be.
        /// <para>
        /// Initial value: 10.
        /// </para>
        /// </summary>
        /// <value>How wide this column should be.</value>
        public int WidthWeight
        {
            get
            {
                return ViewStateAccessor.GetValue<int>("WidthWeight", 10);
            }
            set
            {
                if (WidthWeight != value)
                {
                    ViewStateAccessor.SetValue<int>("WidthWeight", value);
                    OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that is displayed in the header of the column.
        /// </summary>
        /// <value>The header text of the column.</value>
        public override string HeaderText
        {
            get
            {
                string result = base.HeaderText;

                if (string.IsNullOrEmpty(result))
                {
                    result = Title;
                }

                return result;
            }
            set
            {
                base.HeaderText = value;
            }
        }

        /// <summary>
        /// Gets or sets the required properties.
        /// </summary>
        /// <value>The required properties.</value>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] RequiredProperties
        {
            get
            {
                // The array is kept in view state under one key; the setter always raises
                // OnFieldChanged, even when the value has not changed.
                return ViewStateAccessor.GetArrayValue<string>("RequiredProperties");
            }
            set
            {
                ViewStateAccessor.SetArrayValue<string>("RequiredProperties", value);
                OnFieldChanged();
            }
        }

        private ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (viewStateAccessor == null)
                {
                    // Created on first use over the template field's ViewState.
                    viewStateAccessor = new ViewStateAccessor(ViewState);
                }
                return viewStateAccessor;
            }
        }
    }
}
