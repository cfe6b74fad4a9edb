using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using System;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// A plain list view data provider that gets a limited scope of object IDs
    /// and prefetched property values from the inner list items buffer.
    /// </summary>
    [ServiceRegistration(typeof(PlainListViewDataProvider))]
    public class PlainListViewDataProvider : ListViewDataProvider<PlainListViewDataProviderCreateParams, ListViewDataProviderContext>
    {
        public PlainListViewDataProvider(PlainListViewDataProviderCreateParams parameters, ListViewDataProviderContext context)
            : base(parameters, context)
        { }

        /// <summary>
        /// Each property name becomes one column value as is, in the same order. For example,
        /// ["name","mail"] gives an object[] holding the same two strings.
        /// </summary>
        protected override object[] ConvertToColumns(string[] propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException(nameof(propertyNames));
            }

            var result = new object[propertyNames.Length];
            propertyNames.CopyTo(result, 0);
            return result;
        }
    }
}
