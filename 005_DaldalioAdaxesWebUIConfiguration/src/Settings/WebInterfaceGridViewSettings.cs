using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using WebConfiguration = Daldalio.Adaxes.Web.Configuration;
using System;
using System.Configuration;
using System.Linq;

// NOTE: must use WebConfiguration prefix instead of Web alias to avoid
// conflicts with Daldalio.Adaxes.Web namespace
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// The directory grid settings.
    /// </summary>
    internal class WebInterfaceGridViewSettings : WebInterfaceSettingsImpl
    {
        #region fields

        /// <summary>
        /// Bound through ConfigurationObject; the nested columns editor follows this element.
        /// </summary>
        WebConfiguration.DirectoryGridViewElement _gridViewElement;

        WebInterfaceGridViewColumnsSettings _columnsSettings;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WebInterfaceGridViewSettings"/> class.
        /// </summary>
        /// <param name="configurationType">Type of the configuration.</param>
        public WebInterfaceGridViewSettings(string configurationType)
            : base(configurationType)
        {
            _columnsSettings = new WebInterfaceGridViewColumnsSettings(configurationType);
            PossiblePageSizesStrings = new CommaDelimitedStringCollection();
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the columns settings.
        /// </summary>
        /// <value>The columns.</value>
        public WebInterfaceGridViewColumnsSettings Columns
        {
            get { return _columnsSettings; }
        }

        /// <summary>
        /// Gets or sets the default size of the page.
        /// </summary>
        /// <value>The size of the default page.</value>
        public int DefaultPageSize { get; set; }

        /// <summary>
        /// Gets or sets the string possible page sizes collection.
        /// </summary>
        /// <value>The possible page sizes strings.</value>
        private CommaDelimitedStringCollection PossiblePageSizesStrings { get; set; }

        #endregion

        #region WebInterfaceSettings Members
        
        /// <summary>
        /// Get/Set work object
        /// </summary>
        public override object ConfigurationObject
        {
            get { return _gridViewElement; }
            set
            {
                _gridViewElement = value as WebConfiguration.DirectoryGridViewElement;

                if (_gridViewElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.GridViewElement));
                }

                // The columns editor is bound to the same element's Columns, so both always edit
                // one grid view element.
                _columnsSettings.ConfigurationObject = _gridViewElement.Columns;
            }
        }

        /// <summary>
        /// Get/Set default work object
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                WebConfiguration.DirectoryGridViewElement defaultGridView = value as WebConfiguration.DirectoryGridViewElement;

                if (defaultGridView == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.GridViewElement));
                }

                // The default columns must be passed down before the base setter runs, so the
                // nested editor has its own default as well.
                _columnsSettings.DefaultConfigurationObject = defaultGridView.Columns;

                base.DefaultConfigurationObject = value;
            }
        }

        /// <summary>
        /// Indicates whether a settings was modified.
        /// </summary>
        /// <returns>if settings modified, true otherwise false.</returns>
        public override bool IsModified()
        {
            // Load, Save and IsModified all need a bound element; ConfigurationObject must be set
            // first.
            if (_gridViewElement == null)
            {
                ExceptionThrowHelper.ThrowIfConfigElementIsNull(_gridViewElement);
            }

            // Column changes are checked first, and any single difference is enough to report
            // modified.
            if (_columnsSettings.IsModified())
            {
                return true;
            }

            if (_gridViewElement.DefaultPageSize != this.DefaultPageSize)
            {
                return true;
            }
            
            string thisPossiblePageSizesStrings = PossiblePageSizesStrings.ToString();
            string confPossiblePageSizesStrings = _gridViewElement.PossiblePageSizesStrings.ToString();

            if (!StringComparer.OrdinalIgnoreCase.Equals(thisPossiblePageSizesStrings, confPossiblePageSizesStrings))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads settings.
        /// </summary>
        public override void Load()
        {
            if (_gridViewElement == null)
            {
                ExceptionThrowHelper.ThrowIfConfigElementIsNull(_gridViewElement);
            }

            _columnsSettings.Load();

            this.DefaultPageSize = _gridViewElement.DefaultPageSize;
            // A clone is kept so that edits here do not change the configuration element until
            // Save, which is what lets IsModified see a difference.
            this.PossiblePageSizesStrings = ((CommaDelimitedStringCollection)_gridViewElement.PossiblePageSizesStrings).Clone();
        }

        /// <summary>
        /// Saves Settings
        /// </summary>
        /// <exception cref="System.Exception"/>
        public override void Save()
        {
            if (_gridViewElement == null)
            {
                ExceptionThrowHelper.ThrowIfConfigElementIsNull(_gridViewElement);
            }

            _columnsSettings.Save();

            _gridViewElement.DefaultPageSize = this.DefaultPageSize;

            // The element's list is cleared and refilled from the edited copy, so sizes removed in
            // the editor are dropped and the element's collection object itself stays in place.
            _gridViewElement.PossiblePageSizesStrings.Clear();
            _gridViewElement.PossiblePageSizesStrings.AddRange(PossiblePageSizesStrings.Cast<string>().ToArray());
        }

        public override void CopyTo(object copy)
        {
        }

        #endregion
    }
}
