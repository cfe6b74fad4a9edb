/*
 * Edits the homeMDB property by hosting an ExchangeMailboxStorageEditor with a required validator
 * and a callout extender. DataBind chooses multiple mode when several objects are targeted and
 * single mode otherwise. On the first request it loads the stored values, it applies editability,
 * and it applies any mailbox-storage property pattern item. Applying the pattern can restrict the
 * allowed stores and set the selection type. In single mode with nothing selected, it asks the
 * service to suggest a store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	///  <summary>
	///  Represents a property editor that allows to select a "homeMDB" (mailbox store)
	///  property for IADsExchangeMailbox objects.
	///  </summary>
	public class ExchangeMailboxStoragePropertyEditor : PropertyEditor
	{
		/// <summary>
		/// homeMDB is the only property this editor reports as affected.
		/// </summary>
		private static readonly string[] affectedPropertyNames = new string[] { "homeMDB" };

		// CSS classes
		private const string cssClass = "mboxStoragePropEditor";

		// E_ADS_PROPERTY_NOT_FOUND
		private const int PropertyNotFoundErrorCode = unchecked((int)0x8000500D);


		// Child controls
		private ExchangeMailboxStorageEditor mailboxStorageEditor;
		private Common.Controls.RequiredValidator requiredValidator;
		private Common.Controls.ValidatorCalloutExtender requiredValidatorExtender;

		// The "homeMDB" property info, initialized on DataBind
		private PropertyInfo propertyInfo;



		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}


		/// <summary>
		/// The validator targets the editor by ID, and the editor's ValidationProperty attribute
		/// points it at SelectedStorages. Display is None, so errors appear only through the
		/// callout extender.
		/// </summary>
		protected override void PopulatePropertyValuesCell()
		{
			mailboxStorageEditor = new ExchangeMailboxStorageEditor();
			mailboxStorageEditor.ID = "StorEditor";
			this.PropertyValuesCell.Controls.Add(mailboxStorageEditor);

			requiredValidator = new Common.Controls.RequiredValidator();
			requiredValidator.ID = "StorEditorRVal";
			this.PropertyValuesCell.Controls.Add(requiredValidator);

			requiredValidator.ControlToValidate = mailboxStorageEditor.ID;
			requiredValidator.Display = ValidatorDisplay.None;
			requiredValidator.SetFocusOnError = false;
			requiredValidator.ErrorMessage = Strings.UnspecifiedValue;

			requiredValidatorExtender = new Common.Controls.ValidatorCalloutExtender();
			requiredValidatorExtender.ID = "StorEditorRValEx";
			this.PropertyValuesCell.Controls.Add(requiredValidatorExtender);

			requiredValidatorExtender.TargetControlID = requiredValidator.ID;
			requiredValidatorExtender.HighlightCssClass = String.Empty;
		}


		protected override IList<string> AffectedPropertyNames
		{
			get { return affectedPropertyNames; }
		}

		protected override bool ContainsEditableControls
		{
			// Is true only once the editor has bound at least one listed store.
			get { return mailboxStorageEditor.ContainsMailboxStorages; }
		}

		protected override void DataBind(IDictionary<string, PropertyInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// The domain name comes from the path of the first target object.
			mailboxStorageEditor.DomainName = AdsiHelper.GetObjectDomain(
				this.ParentFormView.TargetObject.Path);

			// Mode has to be set here before SelectedStorages is assigned below, because that
			// setter checks Mode. It must also happen before the editor binds, since Mode throws
			// after that.
			if (this.ParentFormView.TargetObjects.Count > 1)
			{
				mailboxStorageEditor.Mode = ExchangeMailboxStorageEditorMode.MultipleSelection;
				requiredValidatorExtender.ErrorDescription = ManageDirectoryStrings.SelectMailboxStore;
			}
			else
			{
				mailboxStorageEditor.Mode = ExchangeMailboxStorageEditorMode.SingleSelection;
				requiredValidatorExtender.ErrorDescription = ManageDirectoryStrings.ChooseMailboxStore;
			}

			requiredValidator.ValidationGroup = this.ParentFormView.ValidatorValidationGroup;

			// Retrieve the "homeMDB" from the supplied info object
			if (!data.TryGetValue("homeMDB", out propertyInfo))
			{
				// hidden or not retrieved
				return;
			}

			// On postback the stored values are not reapplied, so the user's posted choice stands.
			// Unparsable values are dropped. More than one GUID in single mode makes the
			// SelectedStorages setter throw.
			if (!Page.IsPostBack)
			{
				// Initialize with DB values
				if (propertyInfo.Values.Count > 0)
				{
					mailboxStorageEditor.SelectedStorages = ConvertValuesToGuids(propertyInfo.Values);
				}
			}

			// A read-only property disables both the editor and the validator, so an empty
			// selection is not reported as missing.
			mailboxStorageEditor.Enabled = propertyInfo.Editable;
			requiredValidator.Enabled = propertyInfo.Editable;

			// Only pattern items of the mailbox-storage type are applied. Their display name is
			// filled into the editor's not-allowed message.
			if (propertyInfo.PropertyPatternItemInfo != null)
			{
				MailboxStoragePropertyPatternItemInfo patternItem =
					propertyInfo.PropertyPatternItemInfo as MailboxStoragePropertyPatternItemInfo;
				if (patternItem != null)
				{
					mailboxStorageEditor.AllMailboxStoragesAreNotAllowedMessage = String.Format(
						CultureInfo.CurrentCulture,
						ManageDirectoryStrings.ErrorAllAvailableMbxNotAllowedTemplate,
						patternItem.PropertyPatternDisplayName);
					this.ApplyPropertyPatternItem(patternItem);
				}
			}
		}

		/// <summary>
		/// Returns no modifications.
		/// </summary>
		protected override PropertyModification[] GetModifications()
		{
			return null;
		}


		public PropertyInfo PropertyInfo
		{
			get { return this.propertyInfo; }
		}

		public ExchangeMailboxStorageEditor MailboxStorageEditor
		{
			get
			{
				// EnsureChildControls makes sure the editor has been created before it is
				// returned.
				EnsureChildControls();
				return mailboxStorageEditor;
			}
		}


		/// <summary>
		/// A COM error with E_ADS_PROPERTY_NOT_FOUND while reading a pattern field is treated as
		/// "not set", and any other COM error is rethrown. A null allowed list means no restriction
		/// is applied.
		/// </summary>
		private void ApplyPropertyPatternItem(MailboxStoragePropertyPatternItemInfo propertyPatternItem)
		{
			Guid[] allowedStorageGuids;

			try
			{
				allowedStorageGuids = ConvertValuesToGuids(
					(string[])propertyPatternItem.AllowedMailboxStorageDatabases);
				if (allowedStorageGuids != null)
				{
					mailboxStorageEditor.SetAllowedMailboxStorages(allowedStorageGuids);
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode != PropertyNotFoundErrorCode)
				{
					throw;
				}
			}

			// Starts at 0 so a missing selection type leaves this value when the read fails.
			ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxSelectionType = 0;

			try
			{
				mailboxSelectionType = propertyPatternItem.MailboxStorageSelectionType;
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode != PropertyNotFoundErrorCode)
				{
					throw;
				}
			}

			// In multiple mode the pattern only sets the drop-down, and only on the first request,
			// so a user's posted choice is not overwritten.
			if (mailboxStorageEditor.Mode == ExchangeMailboxStorageEditorMode.MultipleSelection)
			{
				if (!Page.IsPostBack)
				{
					mailboxStorageEditor.MailboxSelectionType = mailboxSelectionType;
				}
			}
			else
			{
				// In single mode with a selection type set, on the first request, with queries
				// available and nothing selected yet, the service picks the next store. It uses
				// the pattern's type and allowed list for the target object, and that store's GUID
				// becomes the selection. COM errors leave the selection empty.
				if (mailboxSelectionType != ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_NONE)
				{
					try
					{
						IAdmExchangeQueries exchangeQueries = this.GetExchangeQueries();
						if (!Page.IsPostBack && exchangeQueries != null && mailboxStorageEditor.SelectedStorages.Length == 0)
						{
							// Call admin's method to choose the best storage from among
							// the allowed and select the correct radio selection.
							IAdmExchangeStorageDatabase mailboxStorageDatabase =
								exchangeQueries.GetNextMailboxStorageDatabase(
								propertyPatternItem.MailboxStorageSelectionType,
								propertyPatternItem.AllowedMailboxStorageDatabases,
								this.ParentFormView.TargetObject.AdmObject);

							Guid? admStorageGuid = AdsiHelper.GetObjectGuid(mailboxStorageDatabase);
							if (admStorageGuid.HasValue)
							{
								mailboxStorageEditor.SelectedStorages =
									new Guid[] { admStorageGuid.Value };
							}
						}
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						// Ignore errors returned by the service
					}
				}
			}
		}

		/// <summary>
		/// Any failure while reaching the nearest service returns null, and
		/// ApplyPropertyPatternItem then skips the suggestion.
		/// </summary>
		private IAdmExchangeQueries GetExchangeQueries()
		{
			try
			{
				// Get the Exchange queries from the nearest service
				IHttpContext context = HttpContextImpl.GetCurrent(this.Context);
				IAdmService2 service =
					(IAdmService2)AdaxesServiceFactory.Instance.GetNearestService(context);
				return service.GetExchangeQueries();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Null input returns null, which callers read as "nothing to apply". Each item is treated
		/// as a string, and strings that are not GUIDs are skipped. For example, { "x", a valid
		/// GUID } yields a one-element array.
		/// </summary>
		private static Guid[] ConvertValuesToGuids(IEnumerable values)
		{
			if (values == null)
			{
				return null;
			}

			List<Guid> guids = new List<Guid>();

			foreach (string val in values)
			{
				try
				{
					guids.Add(new Guid(val));
				}
				catch (FormatException)
				{
				}
			}
			return guids.ToArray();
		}
	}
}
