/*
 * Presenters for the header shown above a directory object. The base hides the header when there
 * is no target object and otherwise shows the target's HTML-encoded name; the simple variant adds
 * the object's icon, class display name and description. LoadView runs from the view's Load event,
 * which the base constructor subscribes to, so overrides call base.LoadView first.
 * AddRequiredProperties lets each variant add the attribute names it reads from the target.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class DirectoryObjectHeaderPresenter
        : AuthenticatedUserPresenter<IDirectoryObjectHeader>
    {
        #region Constructors

        public DirectoryObjectHeaderPresenter(IDirectoryObjectHeader view)
            : base(view)
        {
            this.View.Load += this.View_Load;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Empty in the base; overrides call it and then add the attribute names their LoadView
        /// reads.
        /// </summary>
        public virtual void AddRequiredProperties(
            HashSet<string> requiredProperties)
        {
        }

        protected virtual void LoadView()
        {
            if (this.View.TargetObject == null)
            {
                this.View.Visible = false;
                return;
            }

            this.View.Name =
                HttpUtility.HtmlEncode(this.View.TargetObject.Name);
        }

        #endregion

        #region Event Handlers

        private void View_Load(object sender, EventArgs e)
        {
            this.LoadView();
        }

        #endregion
    }

    public class SimpleDirectoryObjectHeaderPresenter
        : DirectoryObjectHeaderPresenter
    {
        public SimpleDirectoryObjectHeaderPresenter(
            ISimpleDirectoryObjectHeader view)
            : base(view)
        {
        }

        public override void AddRequiredProperties(
            HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            base.AddRequiredProperties(requiredProperties);

            // Requested so that LoadView can read description from the target object.
            requiredProperties.Add("description");
        }

        protected override void LoadView()
        {
            base.LoadView();

            // base.LoadView has already hidden the view when there is no target, so the extra
            // fields are filled only when a target exists.
            if (this.View.TargetObject != null)
            {
                ISimpleDirectoryObjectHeader view =
                    (ISimpleDirectoryObjectHeader)this.View;

                string iconPath = view.TargetObject.Icons.Big;
                string objectClass =
                    AdsiSchemaHelper.GetObjectClassDisplayName(
                        view.TargetObject.ObjectType);

                view.SetObjectIconInfo(iconPath, objectClass);

                view.Description =
                    HttpUtility.HtmlEncode(
                        view.TargetObject.GetPropertyValue<string>("description"));
            }
        }
    }
}
