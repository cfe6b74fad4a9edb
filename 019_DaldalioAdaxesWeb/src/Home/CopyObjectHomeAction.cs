namespace Daldalio.Adaxes.Web.Home
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Configuration;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;

    /// <summary>
    /// Represents a copy object operation available in Adaxes web interface.
    /// </summary>
    public class CopyObjectHomeAction : TargetObjectHomeAction
    {
        #region variables

        private string objectType;
        private ContainerSelectionInfo targetContainerSelectionInfo;
        private DirectoryObjectFormViewElement customFormViewElement;
        private IDictionary<string, object> defaultValues;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyObjectHomeAction"/> class using the specified configuration element.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="ConfigurationErrorsException">Some action settings are invalid.</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to use some of the configured Adaxes schema objects because of insufficient access rights.</exception>
        public CopyObjectHomeAction(CopyObjectHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        {
            // The base constructor has already run with actionElement, so this check only guards
            // the member accesses below.
            if (actionElement == null)
            {
                throw new ArgumentNullException("actionElement");
            }

            // The object type is validated and stored before default values are resolved, because
            // InitDefaultValues reads this.objectType to look up property display names and
            // converters.
            this.InitObjectType(actionElement, context);
            this.InitTargetContainerSelectionInfo(actionElement, context);
            this.InitFormViewElement(actionElement);
            this.InitDefaultValues(actionElement, context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyObjectHomeAction"/> class with the specified id, name, target selection info and objectType.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="targetObjectSelectionInfo">The target object selection info.</param>
        /// <param name="objectType">The type of objects that will be copied.</param>
        internal CopyObjectHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo, string objectType)
            : base(id, name, targetObjectSelectionInfo)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            // Objects built through this constructor start with the default container selection
            // and no custom form view or default values; DefaultValues stays null here.
            this.targetContainerSelectionInfo = ContainerSelectionInfo.DefaultValue;

            this.objectType = objectType;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the confirmation message when clicking this action's link.
        /// </summary>
        public override string HomePageLinkConfirmation
        {
            get
            {
                // A confirmation is shown on the home page link only when clicking runs the copy
                // at once: the object is picked automatically and no copy control will appear.
                if (this.TargetObjectSelectionInfo.IsObjectAutoSelected && !this.WillCopyControlBeDisplayed)
                {
                    return this.Confirmation;
                }

                // When a control is displayed, the user confirms through that control, so the link
                // itself asks nothing.
                return null;
            }
        }

        /// <summary>
        /// Gets the path to this home action's UI control ascx file.
        /// </summary>
        public override string ControlPath
        {
            get
            {
                return "~/Home/UserControls/CopyObjectHomeActionControl.ascx";
            }
        }

        /// <summary>
        /// Gets a value indicating whether multiple objects can be selected 
        /// using this action's object selection control.
        /// </summary>
        public override bool AllowMultipleSelection
        {
            get
            {
                // Copying works from exactly one source object, so the single-object title below
                // is always the one used.
                return false;
            }
        }

        /// <summary>
        /// Gets the title of the action-specific home action UI control.
        /// </summary>
        public override string SelectTargetObjectControlTitle
        {
            get
            {
                if (this.AllowMultipleSelection)
                {
                    return Strings.SelectObjectsToCopy;
                }
                else
                {
                    return Strings.SelectObjectToCopy;
                }
            }
        }

        /// <summary>
        /// Gets the type of objects that will be copied.
        /// </summary>
        public string ObjectType
        {
            get { return this.objectType; }
        }

        /// <summary>
        /// Gets the target container selection info.
        /// </summary>
        public ContainerSelectionInfo TargetContainerSelectionInfo
        {
            get { return this.targetContainerSelectionInfo; }
            internal set { this.targetContainerSelectionInfo = value; }
        }

        /// <summary>
        /// Gets the custom format view to be displayed to the user when creating a copy.
        /// </summary>
        public DirectoryObjectFormViewElement CustomFormViewElement
        {
            get { return this.customFormViewElement; }
            internal set { this.customFormViewElement = value; }
        }

        /// <summary>
        /// Gets the dictionary of the default object values.
        /// The dictionary key contains the name of the target object property, and the dictionary value contains the property value.
        /// </summary>
        public IDictionary<string, object> DefaultValues
        {
            get { return this.defaultValues; }
        }

        /// <summary>
        /// Gets a value indicating whether the output HTML of the custom format view will be empty.
        /// </summary>
        internal bool IsCustomFormViewEmpty
        {
            get
            {
                // No custom form view means the default view is used, which is treated as
                // producing output, so this returns false rather than true.
                if (this.customFormViewElement == null)
                {
                    return false;
                }
                else
                {
                    // A custom form view with zero sections renders nothing, so it does not by
                    // itself force the copy control to be shown.
                    return this.customFormViewElement.Sections.Count == 0;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the copy control will be displayed to the user.
        /// </summary>
        internal bool WillCopyControlBeDisplayed
        {
            get
            {
                // Container is not predefined.
                if (!this.TargetContainerSelectionInfo.IsContainerPredefined)
                {
                    return true;
                }

                // Custom format view is not empty.
                if (!this.IsCustomFormViewEmpty)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Gets this action's LDAP filter for searching objects while selecting the target objects.
        /// </summary>
        /// <returns>A string containing an LDAP filter.</returns>
        protected override string GetActionSpecificSearchObjectFilter()
        {
            // Restricts the selectable source objects to the single configured object type.
            return FilterBuilder.CreateObjectTypesFilter(new string[] { this.objectType });
        }

        private void InitObjectType(CopyObjectHomeActionElement actionElement, IHttpContext context)
        {
            // Throws ConfigurationErrorsException for an empty, abstract or auxiliary class, since
            // only structural classes can be instantiated as copies.
            HomeActionsHelper.ValidateStructuralObjectClass(actionElement.ObjectType, AdaxesServiceFactory.Instance.GetNearestService(context));
            this.objectType = actionElement.ObjectType;
        }

        private void InitTargetContainerSelectionInfo(CopyObjectHomeActionElement actionElement, IHttpContext context)
        {
            this.targetContainerSelectionInfo = new ContainerSelectionInfo(actionElement.TargetContainerSelectionInfo, context);
        }

        private void InitFormViewElement(CopyObjectHomeActionElement actionElement)
        {
            // When UseCustomFormView is false the field stays null, and IsCustomFormViewEmpty then
            // reports false.
            if (actionElement.UseCustomFormView)
            {
                this.customFormViewElement = actionElement.CustomFormView;
            }
        }

        private void InitDefaultValues(CopyObjectHomeActionElement actionElement, IHttpContext context)
        {
            // Keys are compared case-insensitively and only the first entry for a key is kept.
            this.defaultValues = HomeActionsHelper.ResolveDefaultValues(actionElement.Values, this.objectType, context);
        }
        #endregion
    }
}
