using System;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// 	<para>Represents the page displaying a directory object, brings together interface views.</para>
    /// </summary>
    public interface IDirectoryObjectPage : ISkeletonView
    {
        /// <summary>
        /// 	<para>Gets the path to the target object.</para>
        /// </summary>
        /// <value>
        /// 	<para>String containing the path to the target object.</para>
        /// </value>
        string CurrentObjectPath { get; }

        /// <summary>
        /// 	<para>Gets the context of the current object</para>
        /// </summary>
        DirectoryObjectContext CurrentObjectContext { get; set; }

        /// <summary>
        /// 	<para>Adds properties to be loaded for the target object.</para>
        /// </summary>
        void AddPropertiesToLoad( UniqueItemCollection<string> propertiesToLoad );

        /// <summary>
        /// 	<para>Adds a control to the main content area of the current page view.</para>
        /// </summary>
        /// <param name="controlPath">
        /// 	<para>Name of the ASP.Net control file (*.ascx).</para>
        /// </param>
        void LoadMainControl( string controlPath );

        /// <summary>
        /// 	<para>Loads a view of the main content area of the current page, when the target object of the user action is null.</para>
        /// </summary>
        void LoadMainControlForNonExistentObject();

        /// <summary>
        /// 	<para>Loads a view of the main content area of the current page, when the type of the target object is unknown.</para>
        /// </summary>
        void LoadMainControlForUnknownType();
    }
}
