/*
 * Shows, edits and searches date/time values. Viewing goes through a label whose text leaves out
 * the time at midnight. Editing and searching each use a new DateTimeEditorAdapter backed by
 * DateTimePicker, and the processor sends no client script parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Value processor for Date/Time values.
    /// </summary>
    public class DateTimeValueProcessor : ValueProcessor
    {
        #region Classes

        /// <summary>
        /// Adapter that implements <see cref="IValueViewerAdapter"/> interface to display
        /// Date/Time value in a label.
        /// </summary>
        private class DateTimeViewerAdapter : LabelAdapter
        {

            #region Methods - Protected

            protected override string ConvertValueToDisplayString(ValueViewContext context, object value)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                if (value == null)
                {
                    return string.Empty;
                }

                // Any value other than a boxed DateTime throws InvalidCastException here.
                var dateTime = (DateTime)value;

                // Only the hour and minute are checked, so 00:00:30 still shows as a date alone. A
                // time of 09:15 shows as short date plus short time, using the current culture's
                // "g" pattern.
                if (dateTime.Hour == 0 && dateTime.Minute == 0)
                {
                    return dateTime.ToShortDateString();
                }

                return dateTime.ToString("g", CultureInfo.CurrentCulture);
            }

            #endregion
        }

        #endregion

        #region ValueProcessor Members

        protected override string ClientScriptTypeName
        {
            get
            {
                return "Daldalio.Adaxes.DateTimeValueProcessor";
            }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            // Returns null, so the client script receives no parameters from this processor.
            return null;
        }

        /// <summary>
        /// Static, so every instance returns the same array naming DateTimePicker.
        /// </summary>
        private static readonly Type[] requiredScriptComponentTypes = new[] { typeof(DateTimePicker) };

        protected override ICollection<Type> RequiredScriptComponentTypes
        {
            get
            {
                return requiredScriptComponentTypes;
            }
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new DateTimeEditorAdapter();
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            return new DateTimeEditorAdapter();
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new DateTimeViewerAdapter();
        }

        #endregion
    }
}
