/*
 * Holds the editable state of a view-objects home action: an object type, a flag for using a
 * custom details view, and child settings for that details view. Binding an element through
 * ConfigurationObject also binds the child to the element's CustomDetailsView. Load and Save move
 * the two fields between the element and this object and then call the child and the base. Save
 * creates and wires a new element when none is bound. IsModified checks the local fields and the
 * child first, then the base.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Configuration.Home;

using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceViewObjectsHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {
        /// <summary>
        /// The bound element. It is null until bound or created by Save, and while it is null
        /// IsModified returns true.
        /// </summary>
        ViewObjectHomeActionElement configurationObject;

        string objectType;
        bool useCustomDetailsView;
        /// <summary>
        /// Created once in the constructor; rebinding only changes the element it points at.
        /// </summary>
        readonly WebInterfaceObjectDetailsViewSettings customDetailsView;

        public WebInterfaceViewObjectsHomeActionSettings(string configurationType)
            : base(configurationType)
        {
            this.customDetailsView = new WebInterfaceObjectDetailsViewSettings(configurationType);
        }

        public override object ConfigurationObject
        {
            get
            {
                return this.configurationObject;
            }
            set
            {
                // Null and a value of the wrong type both become null here and reach the cast
                // helper.
                this.configurationObject = value as ViewObjectHomeActionElement;
                if (this.configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(ViewObjectHomeActionElement));
                    throw new InvalidOperationException("internal");
                }
                // The child is bound before the base, so it already points at this element's
                // details view.
                customDetailsView.ConfigurationObject = this.configurationObject.CustomDetailsView;

                base.ConfigurationObject = value;
            }
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                ViewObjectHomeActionElement element = value as ViewObjectHomeActionElement;
                if (element == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(ViewObjectHomeActionElement));
                    throw new InvalidOperationException("internal");
                }
                // Defaults go to the child and the base; the bound element stays as it is.
                this.customDetailsView.DefaultConfigurationObject = element.CustomDetailsView;

                base.DefaultConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            if (this.configurationObject == null)
            {
                return true;
            }
            // The object type is compared ignoring case, so "Group" against "group" is no change.
            if (
                    !StringComparer.OrdinalIgnoreCase.Equals(this.objectType, this.configurationObject.ObjectType) ||
                    this.useCustomDetailsView != this.configurationObject.UseCustomDetailsView ||
                    this.CustomDetailsView.IsModified()
            )
            {
                return true;
            }

            return base.IsModified();
        }

        public override void Load()
        {
            // Load needs a bound element.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            this.objectType = this.configurationObject.ObjectType;
            this.useCustomDetailsView = this.configurationObject.UseCustomDetailsView;
            this.customDetailsView.Load();
            base.Load();
        }

        public override void Save()
        {
            // Creates an element and wires the child and the base to it, so the following writes
            // and Save calls land in that new element.
            if (this.configurationObject == null)
            {
                this.configurationObject = new ViewObjectHomeActionElement();
                this.customDetailsView.ConfigurationObject = this.configurationObject.CustomDetailsView;
                base.ConfigurationObject = this.configurationObject;
            }
            this.configurationObject.ObjectType = this.objectType;
            this.configurationObject.UseCustomDetailsView = this.useCustomDetailsView;

            this.customDetailsView.Save();
            base.Save();
        }

        public override void CopyTo(object copy)
        {
            // Unlike the copy-object settings, a null target throws here. A target of another type
            // throws InvalidCastException from the cast instead of being skipped.
            if (copy == null) throw new ArgumentNullException("copy");
            WebInterfaceViewObjectsHomeActionSettings _copy = (WebInterfaceViewObjectsHomeActionSettings) copy;

            _copy.objectType = this.objectType;
            _copy.useCustomDetailsView = useCustomDetailsView;

            // The child copies into the target's own details-view settings.
            customDetailsView.CopyTo(_copy.customDetailsView);
            base.CopyTo(copy);
        }
        public string ObjectType 
        { 
            get { return this.objectType; }
            set { this.objectType = value; }
        }

        public bool UseCustomDetailsView
        {
            get { return this.useCustomDetailsView; }
            set { this.useCustomDetailsView = value; }
        }

        public WebInterfaceObjectDetailsViewSettings CustomDetailsView 
        {
            get { return this.customDetailsView; }
        }
    }
}
