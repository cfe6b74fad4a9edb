using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.Settings
{
    public interface ISettingsPage : IPage
    {
        /// <summary>
        /// Settings for culture
        /// </summary>
        string CultureName { get; set; }
        /// <summary>
        /// Settings for start page
        /// </summary>
        string StartPage { get; set; }

        /// <summary>
        /// When true, the execution log is left out for operations that succeed.
        /// </summary>
        bool DoNotShowExecutionLogForSuccessOperation { get; set; }

        /// <summary>
        /// Fills the page's list of UI cultures from the given collection.
        /// </summary>
        void DataBindUICulturesList(ICollection<CultureInfo> cultures);
    }
}
