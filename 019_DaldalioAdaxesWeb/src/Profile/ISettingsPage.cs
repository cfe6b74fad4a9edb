using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Profile
{
    /// <summary>
    /// <para>The interface representing a view of a user settings page.</para>
    /// </summary>
    public interface ISettingsPage : ISkeletonView
    {
        /// <summary>
        /// Gets or sets the name of the CSS theme to apply to the current page.
        /// </summary>
        /// <value>
        /// <para>A string containing the name of the colour theme.</para>
        /// </value>
        string ColorTheme { get; set; }

        /// <summary>
        /// Gets or sets the culture to associate with the page.
        /// </summary>
        /// <value>
        /// <para>A string of culture name.</para>
        /// </value>
        string CultureName { get; set; }

        /// <summary>
        /// Gets the colour theme name of current SkeletonView.
        /// </summary>
        string CurrentTheme { get; }

        /// <summary>
        /// Gets or sets the number of objects to display on one grid page.
        /// </summary>
        /// <value>
        /// <para>An integer value, representing the number of objects.</para>
        /// </value>
        int PageSize { get; set; }

        /// <summary>Gets the physical path of the application.</summary>
        string ApplicationPhisicalPath { get; }

        /// <summary>
        /// Gets or sets the URL of the start page.
        /// </summary>
        /// <value>The URL of the start page.</value>
        string StartPage { get; set; }

        /// <summary>
        /// Sets the numbers available as page sizes.
        /// </summary>
        /// <value>
        /// <para>An collection of <see langword="int"/> objects 
        /// representing page sizes.</para>
        /// </value>
        void DataBindPageSizeList( ICollection<int> sizes );

        /// <summary>
        /// Sets the names of available cultures.
        /// </summary>
        /// <value>
        /// <para>An collection of <see name="CultureInfo"/> objects.</para>
        /// </value>
        void DataBindUICulturesList( ICollection<CultureInfo> cultures );
        /// <summary>
        /// Sets the collection of available CSS style themes.
        /// </summary>
        /// <value>
        /// <para>An collection of <see langword="string"/> objects 
        /// representing theme names.</para>
        /// </value>
        void DataBindThemesList( ICollection<string> themes );

        /// <summary>
        /// <para>Resets the state of a view to its default value.</para>
        /// </summary>
        void Reload();
    }
}
