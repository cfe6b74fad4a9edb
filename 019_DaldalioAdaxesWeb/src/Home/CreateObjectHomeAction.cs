/*
 * Builds a home-page action that opens a creation form for one configured directory object type.
 * The public constructor runs four steps in order: it checks that the type is a structural class
 * on the nearest service, resolves the parent-container selection, merges the type's creator form
 * with any custom form, and resolves default attribute values. The last step reads the stored type
 * rather than the element, so it must come after the first. The internal constructor skips
 * configuration, using the default container selection and an empty value map.
 * HomePageLinkConfirmation and IsCreatorFormEmpty together decide whether the link itself carries
 * the confirmation.
 */
using System;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home
{
	public class CreateObjectHomeAction : HomeAction
	{
		#region Fields

		private string objectType;

		private ContainerSelectionInfo parentContainerSelectionInfo;

		private DirectoryObjectFormViewControlElement creatorConfigurationElement;

		/// <summary>
		/// Attribute defaults keyed by attribute name; the internal constructor makes the map
		/// ignore case, while the public one keeps whatever map ResolveDefaultValues returns.
		/// </summary>
		private System.Collections.Generic.IDictionary<string, object> defaultValues;

		#endregion

		#region Ctor

		public CreateObjectHomeAction(
			CreateObjectHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement)
		{
			if (actionElement == null)
			{
				throw new ArgumentNullException("actionElement");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// The nearest service is used only to check that the configured type is a structural
			// class.
			IAdmService nearestService = AdaxesServiceFactory.Instance.GetNearestService(context);
			InitObjectType(actionElement, nearestService);

			// The selection is built from the element's settings with the request context.
			InitParentContainerSelection(actionElement, context);

			InitObjectCreatorInfo(actionElement);

			// Must stay after InitObjectType, because InitDefaultValues passes this.objectType and
			// not actionElement.ObjectType.
			InitDefaultValues(actionElement, context);
		}

		internal CreateObjectHomeAction(
			Guid id,
			string name,
			string objectType,
			DirectoryObjectFormViewControlElement creatorConfigurationElement)
			: base(id, name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

			if (creatorConfigurationElement == null)
			{
				throw new ArgumentNullException("creatorConfigurationElement");
			}

			this.objectType = objectType;
			// With no configuration to read, the parent container comes from
			// ContainerSelectionInfo.DefaultValue.
			this.parentContainerSelectionInfo = ContainerSelectionInfo.DefaultValue;
			this.creatorConfigurationElement = creatorConfigurationElement;

			// Case-insensitive, so "Description" and "description" name the same default.
			this.defaultValues = new System.Collections.Generic.Dictionary<string, object>(
				StringComparer.OrdinalIgnoreCase);
		}

		#endregion

		#region Overriden properties

		public override string HomePageLinkConfirmation
		{
			get
			{
				// Confirmation goes on the link only when there is nothing left to fill in: a
				// predefined container and a form with zero sections. For example, a predefined
				// container with a two-section form returns null.
				if (ParentContainerSelectionInfo.IsContainerPredefined && IsCreatorFormEmpty)
				{
					return this.Confirmation;
				}

				return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/CreateObjectHomeActionControl.ascx"; }
		}
		#endregion

		#region Public properties

		public string ObjectType
		{
			get { return this.objectType; }
		}

		public DirectoryObjectFormViewControlElement CreatorConfigurationElement
		{
			get { return this.creatorConfigurationElement; }
			set { this.creatorConfigurationElement = value; }
		}

		public System.Collections.Generic.IDictionary<string, object> DefaultValues
		{
			get { return this.defaultValues; }
		}

		public ContainerSelectionInfo ParentContainerSelectionInfo
		{
			get
			{
				return parentContainerSelectionInfo;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				parentContainerSelectionInfo = value;
			}
		}

		internal bool IsCreatorFormEmpty
		{
			get
			{
				// Empty means zero form sections; this reads CreatorConfigurationElement directly,
				// so it depends on that element having been set.
				return this.CreatorConfigurationElement.FormView.Sections.Count == 0;
			}
		}

		#endregion

		#region Private methods

		private void InitObjectType(CreateObjectHomeActionElement actionElement, IAdmService nearestService)
		{
			// The type is stored only after validation returns.
			HomeActionsHelper.ValidateStructuralObjectClass(actionElement.ObjectType, nearestService);
			this.objectType = actionElement.ObjectType;
		}

		private void InitParentContainerSelection(CreateObjectHomeActionElement actionElement, IHttpContext context)
		{
			this.parentContainerSelectionInfo = new ContainerSelectionInfo(
				actionElement.ParentContainerSelectionInfo,
				context);
		}

		private void InitObjectCreatorInfo(CreateObjectHomeActionElement actionElement)
		{
			DirectoryObjectTypeElementCollection objectTypes = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;
			DirectoryObjectTypeElement typeElement = objectTypes.GetObjectTypeElement(actionElement.ObjectType, true);

			const string defaultCreatorControlPath = "~/ManageDirectory/UserControls/PlainDirectoryObjectCreator.ascx";
			// Passes the type's default creator, the custom-form switch, the custom form and the
			// plain creator control path to the merge helper.
			this.creatorConfigurationElement = HomeActionsHelper.MergeFormViewControlElement(
				typeElement.ObjectCreator,
				actionElement.UseCustomFormView,
				actionElement.CustomFormView,
				defaultCreatorControlPath);
			// A null merge result means no usable form could be configured, and it is raised as a
			// configuration error that names the object type.
			if (this.creatorConfigurationElement == null)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorCreateFormCanNotConfigureTemplate,
					actionElement.ObjectType);

				throw new ConfigurationErrorsException(message);
			}
		}

		private void InitDefaultValues(CreateObjectHomeActionElement actionElement, IHttpContext context)
		{
			this.defaultValues = HomeActionsHelper.ResolveDefaultValues(actionElement.DefaultValues, this.objectType, context);
		}
		#endregion
	}
}
