using System.Web.UI.WebControls;
using System.Configuration;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Class that implements <see cref="IValueViewerAdapter"/> adapter for <see cref="ValueProcessor"/>
    /// to get <see cref="WebControl"/> that represents value in user interface.
    /// </summary>
    public abstract class ValueViewerAdapter : IValueViewerAdapter
    {
        #region Methods
        
        /// <summary>
        /// Get <see cref="WebControl"/> that represents not <c>null</c> value in user interface.
        /// </summary>
        /// <param name="context"><see cref="ValueViewContext"/> instance with value context.</param>
        /// <param name="value">Value to get <see cref="WebControl"/> for.</param>
        /// <param name="configParameters">Configuration parameters of the viewer.</param>
        /// <returns><see cref="WebControl"/> that represents value.</returns>
        protected abstract WebControl CreateViewerForNotNullValue(ValueViewContext context,
            object value, KeyValueConfigurationCollection configParameters);

        #endregion

        #region IValueViewerAdapter Members

        /// <summary>
        /// Splits viewing into a null branch and a non-null branch, so subclasses never need their
        /// own null check before formatting.
        /// </summary>
        public WebControl CreateViewer(ValueViewContext context,
            object value, KeyValueConfigurationCollection configParameters)
        {
            // Only a null reference takes the null branch; an empty string or an empty array still
            // goes to the non-null viewer.
            if (value == null)
            {
                return CreateViewerForNullValue(context);
            }

            return CreateViewerForNotNullValue(context, value, configParameters);
        }
        #endregion
        
        /// <summary>
        /// Get <see cref="WebControl"/> that represents <c>null</c> value in user interface.
        /// </summary>
        /// <param name="context"><see cref="ValueViewContext"/> instance with value context.</param>
        /// <remarks>Default implementation returns <c>null</c>.</remarks>
        /// <returns><see cref="WebControl"/> that represents <c>null</c> value.</returns>
        protected virtual WebControl CreateViewerForNullValue(ValueViewContext context)
        {
            // Returning null means no control is shown for an absent value; override this to show
            // a placeholder instead.
            return null;
        }
    }
}
