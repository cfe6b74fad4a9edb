/*
 * Defines a home action for viewing one directory object of a configured type. The public
 * constructor checks the element's object type as a structural class against the nearest service,
 * then merges that type's default viewer with an optional custom details view. It throws
 * ConfigurationErrorsException if the merge yields null. The internal constructor takes the type
 * and viewer directly, without validation, and leaves ObjectTypeElementFacade null. The overrides
 * restrict selection to one object, limit the search filter to the object type and return no
 * home-link confirmation.
 */
#region Using_Directives

using System;
using System.Configuration;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

#endregion

namespace Daldalio.Adaxes.Web.Home
{
    public class ViewObjectHomeAction : TargetObjectHomeAction
    {
        private string objectType;
        private DirectoryObjectViewerElement viewerConfigElement;
        private DirectoryObjectTypeElementFacade objectTypeElementFacade;

        public ViewObjectHomeAction(ViewObjectHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        {
            // These checks run only after the base constructor has already received actionElement
            // and context.
            if (actionElement == null)
            {
                throw new ArgumentNullException("actionElement");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The service is used only to validate the object type.
            IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);

            // The type is validated before the viewer is built from the same ObjectType.
            InitObjectType(actionElement, service);
            InitObjectViewer(actionElement);
        }

        internal ViewObjectHomeAction(Guid id, string name, string objectType,
                                      TargetObjectSelectionInfo targetObjectSelectionInfo,
                                      DirectoryObjectViewerElement viewerConfigElement)
            : base(id, name, targetObjectSelectionInfo)
        {
            // objectType is not validated here, and objectTypeElementFacade is never set by this
            // constructor.
            if (viewerConfigElement == null)
            {
                throw new ArgumentNullException("viewerConfigElement");
            }

            this.objectType = objectType;

            this.viewerConfigElement = viewerConfigElement;
        }

        public override string HomePageLinkConfirmation
        {
            get { return null; }
        }
        
        public override string ControlPath
        {
            get { return "~/Home/UserControls/ViewObjectHomeActionControl.ascx"; }
        }
        
        public override bool AllowMultipleSelection
        {
            get { return false; }
        }

        protected override string GetActionSpecificSearchObjectFilter()
        {
            // The search filter lists only this one type, for example {"user"} when the action
            // views users.
            return FilterBuilder.CreateObjectTypesFilter(new string[] { this.objectType });
        }

        public override string SelectTargetObjectControlTitle
        {
            get { return Strings.ChooseObjectToView; }
        }

        public string ObjectType
        {
            get { return objectType; }
        }

        public DirectoryObjectViewerElement ViewerConfigElement
        {
            get { return viewerConfigElement; }
        }

        public DirectoryObjectTypeElementFacade ObjectTypeElementFacade
        {
            get { return objectTypeElementFacade; }
        }

        private void InitObjectType(ViewObjectHomeActionElement actionElement, IAdmService nearestService)
        {
            HomeActionsHelper.ValidateStructuralObjectClass(actionElement.ObjectType, nearestService);

            objectType = actionElement.ObjectType;
        }

        private void InitObjectViewer(ViewObjectHomeActionElement actionElement)
        {
            DirectoryObjectTypeElementCollection objectTypes = 
                WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;

            DirectoryObjectTypeElement objectTypeElement =
                objectTypes.GetObjectTypeElement(actionElement.ObjectType, true);

            viewerConfigElement = HomeActionsHelper.MergeObjectViewerElement(
                objectTypeElement.ObjectViewer,
                actionElement.UseCustomDetailsView,
                actionElement.CustomDetailsView);

            objectTypeElementFacade = new DirectoryObjectTypeElementFacade(objectTypeElement);

            // The facade is already assigned before this check, but the thrown exception aborts
            // construction; the message includes the object type name.
            if (viewerConfigElement == null)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorViewerCanNotConfigureTemplate, actionElement.ObjectType);

                throw new ConfigurationErrorsException(message);
            }
        }
    }
}
