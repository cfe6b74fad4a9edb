/*
 * Base for non-visual controls that drive a client script component through the page's
 * ScriptManager. OnPreRender registers the control, and Render then registers its descriptors
 * outside design mode. GetScriptDescriptors builds one descriptor, which subclasses extend through
 * BuildScriptDescriptor after EnsureControlIsValid has run. The page must have a ScriptManager, or
 * pre-render throws.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System;
using System.Web.UI;
using System.Web;
using Daldalio.Adaxes.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Core
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class ScriptComponentBase : Control, IScriptControl
    {
        private ViewStateAccessor viewStateAccessor;

        /// <summary>
        /// Returns null for an invisible control. The validity hook runs before the descriptor is
        /// built, so a subclass can throw there before any script output.
        /// </summary>
        public virtual IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            if (!Visible)
            {
                return null;
            }

            ScriptComponentDescriptorBuilder descriptorBuilder = ScriptComponentDescriptorBuilder.CreateScriptDescriptorBuilder(this);
            EnsureControlIsValid();
            ScriptComponentDescriptor descriptor = descriptorBuilder.BuildScriptDescriptor();
            BuildScriptDescriptor(descriptor);

            return new ScriptDescriptor[] { descriptor };
        }

        /// <summary>
        /// Script references are built from the runtime type, so they follow the subclass rather
        /// than this base.
        /// </summary>
        public virtual IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReferenceBuilder referenceBuilder = new ScriptReferenceBuilder(this.GetType(), this.Page.ClientScript);
            
            return referenceBuilder.BuildScriptReferences();
        }

        /// <summary>
        /// Created on first use over this control's ViewState, where subclasses keep their
        /// properties.
        /// </summary>
        protected ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (this.viewStateAccessor == null)
                {
                    this.viewStateAccessor = new ViewStateAccessor(this.ViewState);
                }

                return this.viewStateAccessor;
            }
        }

        private ScriptManager ScriptManager
        {
            get
            {
                // Throws InvalidOperationException with the ScriptManager type name when the page
                // has none.
                ScriptManager sm = ScriptManager.GetCurrent(Page);

                if (sm == null)
                {
                    string message = ExceptionHelper.FormatMessage(Strings.ErrorScriptManagerRequiredTemplate, typeof(ScriptManager).FullName);

                    throw new InvalidOperationException(message);
                }

                return sm;
            }
        }

        protected virtual void EnsureControlIsValid()
        {
        }

        protected virtual void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ScriptManager.RegisterScriptControl(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            if (!DesignMode)
            {
                ScriptManager.RegisterScriptDescriptors(this);
            }
        }
    }
}
