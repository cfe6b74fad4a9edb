/*
 * Maps a field name to a viewer control that shows a directory object's property values. It uses a
 * static, case-insensitive table of factories, built once on first use. A name missing from the
 * table falls back to a factory that makes a plain single-property viewer bound to that name. Each
 * viewer finds its enclosing details view by walking up the control tree and reads values from
 * that view's target object. Derived viewers report the property names they need and may take
 * settings through Configure.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents a base class for all property viewers.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class PropertyViewer : PropertyTableRow
    {
        /// <summary>
        /// Null until the WkViewerFactories getter first builds and installs the table; after that
        /// it is shared by every request.
        /// </summary>
        private static Dictionary<string, PropertyViewer.PropertyViewerFactory> wkViewerFactories;
        /// <summary>
        /// Used for any field name absent from the table. One instance serves all lookups because
        /// its factory class holds no fields.
        /// </summary>
        private static PropertyViewer.PropertyViewerFactory defaultViewerFactory = new SinglePropertyViewerFactory();

        /// <summary>
        /// Gathers a set of Active Directory properties used by the current viewer.
        /// </summary>
        /// <param name="propertyNames">A buffer to fill with the information about properties.</param>
        public abstract void AddRequredPropertyNames(HashSet<string> propertyNames);

        /// <summary>
        /// Left empty, so the base row adds nothing to the values cell unless a derived viewer
        /// overrides this method.
        /// </summary>
        protected override void PopulatePropertyValuesCell()
        {
        }

        /// <summary>
        /// Get a parent details view. If the control is not in the template of Adaxes details view,
        /// the exception is thrown.
        /// </summary>
        protected DirectoryObjectDetailsView ParentDetailsView
        {
            get
            {
                // The walk starts at this control itself and follows Parent links. It stops at the
                // page or at a null parent, and the first DirectoryObjectDetailsView met is
                // returned.
                Control control = this;
                while (control != null && control != this.Page)
                {
                    var detailsView = control as DirectoryObjectDetailsView;
                    if (detailsView != null)
                    {
                        return detailsView;
                    }

                    control = control.Parent;
                }

                // Reached when nothing between this control and the page is a details view. The
                // message names this control's client ID and the expected type's full name.
                string message = ExceptionHelper.FormatMessage(global::Resources.Strings.ControlMustBeInsideTemplate,
                    this.ClientID, typeof(DirectoryObjectDetailsView).FullName);
                throw new InvalidOperationException(message);
            }
        }

        private static Dictionary<string, PropertyViewer.PropertyViewerFactory> WkViewerFactories
        {
            get
            {
                // Two threads may both see null and each build a table. CompareExchange installs
                // only the first one, the other copy is dropped, and both threads then return the
                // installed table.
                if (wkViewerFactories == null)
                {
                    var factories = CreateWellKnownViewerFactories();
                    System.Threading.Interlocked.CompareExchange(ref PropertyViewer.wkViewerFactories, factories, null);
                }

                return wkViewerFactories;
            }
        }

        private static Dictionary<string, PropertyViewer.PropertyViewerFactory> CreateWellKnownViewerFactories()
        {
            // Keys compare ordinally without case, so "Mobile" and "mobile" find the same factory.
            // Each PrimaryOther entry pairs the looked-up name with a second name handed to the
            // viewer.
            return new Dictionary<string, PropertyViewer.PropertyViewerFactory>(StringComparer.OrdinalIgnoreCase)
            {
                { "telephoneNumber", new PrimaryOtherPropertyViewerFactory(
                    "telephoneNumber", "otherTelephone") },
                { "wWWHomePage", new UrlPropertyViewerFactory() },
                { "homePhone", new PrimaryOtherPropertyViewerFactory(
                    "homePhone", "otherHomePhone") },
                { "pager", new PrimaryOtherPropertyViewerFactory(
                    "pager", "otherPager") },
                { "mobile", new PrimaryOtherPropertyViewerFactory(
                    "mobile", "otherMobile") },
                { "facsimileTelephoneNumber", new PrimaryOtherPropertyViewerFactory(
                    "facsimileTelephoneNumber", "otherFacsimileTelephoneNumber") },
                { "ipPhone", new PrimaryOtherPropertyViewerFactory(
                    "ipPhone", "otherIpPhone") },
                { "wkfield-address", new AddressPropertyViewerFactory() },
                { "userAccountControl", new AccountControlPropertyViewerFactory() },
                { "wkfield-passwordExpiration", new PasswordExpirePropertyViewerFactory() },
                { "homeDirectory", new HomeDirectoryPropertyViewerFactory() },
                { "wkfield-computerRole", new ComputerRolePropertyViewerFactory() },
            };
        }

        /// <summary>
        /// A null or empty name goes to ThrowIfNullOrEmpty. For example, "mobile" yields a
        /// PrimaryOtherPropertyViewer for mobile and otherMobile. An unlisted "department" gets a
        /// SinglePropertyViewer with PropertyName "department". The wrapped current HTTP context is
        /// passed on, though none of the factories here reads it.
        /// </summary>
        public static PropertyViewer Create(string fieldName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(fieldName, "fieldName");

            PropertyViewer.PropertyViewerFactory viewerFactory;
            if (!PropertyViewer.WkViewerFactories.TryGetValue(fieldName, out viewerFactory))
            {
                viewerFactory = PropertyViewer.defaultViewerFactory;
            }

            PropertyViewer viewer = viewerFactory.CreateViewer(fieldName, HttpContextImpl.GetCurrent(HttpContext.Current));
            return viewer;
        }

        public virtual void Configure(KeyValueConfigurationCollection parameters, DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
        }

        /// <summary>
        /// Returns null rather than an empty list when the target lacks the property, so callers
        /// must check for null. Both reads go through ParentDetailsView, which throws outside a
        /// details view, and both cast TargetObject to DirectoryObjectInfo.
        /// </summary>
        protected IList GetPropertyValues(string propertyName)
        {
            if (!((DirectoryObjectInfo)this.ParentDetailsView.TargetObject).Contains(propertyName))
            {
                return null;
            }

            var properties = ((DirectoryObjectInfo)this.ParentDetailsView.TargetObject)[propertyName];
            return properties;
        }

        /// <summary>
        /// Private, so viewers come only from the table or the default. Each subclass builds one
        /// concrete viewer type.
        /// </summary>
        private abstract class PropertyViewerFactory
        {
            public abstract PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext);
        }

        private class SinglePropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new SinglePropertyViewer()
                {
                    PropertyName = fieldName
                };

                return viewer;
            }
        }

        /// <summary>
        /// The two names are fixed when the table is built. CreateViewer ignores fieldName, so a
        /// lookup in other casing still binds to the names stored here.
        /// </summary>
        private class PrimaryOtherPropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            private string primaryPropertyName;
            private string otherPropertyName;

            public PrimaryOtherPropertyViewerFactory(string primaryPropertyName, string otherPropertyName)
            {
                this.primaryPropertyName = primaryPropertyName;
                this.otherPropertyName = otherPropertyName;
            }

            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new PrimaryOtherPropertyViewer()
                {
                    PrimaryPropertyName = this.primaryPropertyName,
                    OtherPropertyName = this.otherPropertyName
                };

                return viewer;
            }
        }

        private class AddressPropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new AddressPropertyViewer();
                return viewer;
            }
        }

        private class AccountControlPropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new AccountControlPropertyViewer();
                return viewer;
            }
        }

        private class PasswordExpirePropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new PasswordExpirePropertyViewer();
                return viewer;
            }
        }

        private class HomeDirectoryPropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new HomeDirectoryPropertyViewer();
                return viewer;
            }
        }

        private class ComputerRolePropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new ComputerRolePropertyViewer();
                return viewer;
            }
        }

        /// <summary>
        /// The viewer always gets "wWWHomePage" as its primary name and "Url" as its other name,
        /// whatever fieldName was passed in.
        /// </summary>
        private class UrlPropertyViewerFactory : PropertyViewer.PropertyViewerFactory
        {
            public override PropertyViewer CreateViewer(string fieldName, IHttpContext httpContext)
            {
                var viewer = new UrlPropertyViewer()
                {
                    PrimaryPropertyName = "wWWHomePage",
                    OtherPropertyName = "Url"
                };

                return viewer;
            }
        }
    }
}
