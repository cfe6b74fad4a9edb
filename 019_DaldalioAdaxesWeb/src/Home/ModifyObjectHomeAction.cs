/*
 * Home-page action that edits one existing directory object of a configured type through an editor
 * form. The public constructor first lets the base set up target selection. It then validates the
 * type against the nearest service, merges the type's editor form with any custom form, and
 * resolves preset attribute values. The preset step reads the stored type, so it must follow
 * validation. Only objects of the type are searched, selection is always single, and the link
 * confirms directly only when the target is auto-selected and the form is empty.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Collections.Generic;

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
	public class ModifyObjectHomeAction : TargetObjectHomeAction
	{
		#region Fields

		private string objectType;

		private DirectoryObjectFormViewControlElement editorConfigurationElement;

		private IDictionary<string, object> values;

		#endregion

		#region Ctors

		public ModifyObjectHomeAction(
			ModifyObjectHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{
			// These checks run after the base constructor has already received both arguments.
			if (actionElement == null)
			{
				throw new ArgumentNullException("actionElement");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			InitObjectType(actionElement, context);

			InitFormViewConfigurationElement(actionElement);

			// Must stay last, because InitValues reads this.objectType, which InitObjectType sets.
			InitValues(actionElement, context);
		}

		internal ModifyObjectHomeAction(
			Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo,
			string objectType,
			DirectoryObjectFormViewControlElement editorConfigurationElement)
			: base(id, name, targetObjectSelectionInfo)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			if (editorConfigurationElement == null)
			{
				throw new ArgumentNullException("editorConfigurationElement");
			}

			this.objectType = objectType;
			this.editorConfigurationElement = editorConfigurationElement;

			// Case-insensitive, so attribute names match whatever their casing.
			this.values = new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}
		#endregion

		#region Base class overrides

		public override string HomePageLinkConfirmation
		{
			get
			{
				// For example, an auto-selected target with a two-section form returns null, while
				// the same target with zero sections returns Confirmation.
				if (TargetObjectSelectionInfo.IsObjectAutoSelected && IsEditorFormViewEmpty)
				{
					return this.Confirmation;
				}

				return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/ModifyObjectHomeActionControl.ascx"; }
		}

		public override bool AllowMultipleSelection
		{
			// Editing works on one object, so this returns false regardless of the base setting.
			get { return false; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get { return Strings.ChooseObjectToModify; }
		}

		protected override string GetActionSpecificSearchObjectFilter()
		{
			// A one-element type list, so the search finds only objects of objectType.
			return FilterBuilder.CreateObjectTypesFilter(new string[] { objectType });
		}
		#endregion

		#region Public properties

		public string ObjectType
		{
			get { return objectType; }
		}

		public DirectoryObjectFormViewControlElement EditorConfigurationElement
		{
			get { return editorConfigurationElement; }
		}

		public IDictionary<string, object> Values
		{
			get { return values; }
		}

		internal bool IsEditorFormViewEmpty
		{
			get { return EditorConfigurationElement.FormView.Sections.Count == 0; }
		}
		#endregion

		#region Private methods

		private void InitObjectType(ModifyObjectHomeActionElement actionElement, IHttpContext context)
		{
			// Unlike the create action, this class looks up the service here, from the context.
			IAdmService nearestService = AdaxesServiceFactory.Instance.GetNearestService(context);
			HomeActionsHelper.ValidateStructuralObjectClass(actionElement.ObjectType, nearestService);
			this.objectType = actionElement.ObjectType;
		}

		private void InitFormViewConfigurationElement(ModifyObjectHomeActionElement actionElement)
		{
			DirectoryObjectTypeElementCollection objectTypes = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;
			DirectoryObjectTypeElement typeElement = objectTypes.GetObjectTypeElement(actionElement.ObjectType, true);

			const string defaultEditorControlPath = "~/ManageDirectory/UserControls/PlainDirectoryObjectEditor.ascx";
			// Editor counterpart of the create merge, with the plain editor control as the
			// fallback path.
			this.editorConfigurationElement = HomeActionsHelper.MergeFormViewControlElement(
				typeElement.ObjectEditor,
				actionElement.UseCustomFormView,
				actionElement.CustomFormView,
				defaultEditorControlPath);
			// A null result means no form could be configured, and it raises a configuration error
			// that names the type.
			if (this.editorConfigurationElement == null)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorModifyFormCanNotConfigureTemplate,
					actionElement.ObjectType);

				throw new ConfigurationErrorsException(message);
			}
		}

		private void InitValues(ModifyObjectHomeActionElement actionElement, IHttpContext context)
		{
			// The presets come from the element's Values list and are resolved for this type and
			// request.
			this.values = HomeActionsHelper.ResolveDefaultValues(actionElement.Values, this.objectType, context);
		}
		#endregion
	}
}
