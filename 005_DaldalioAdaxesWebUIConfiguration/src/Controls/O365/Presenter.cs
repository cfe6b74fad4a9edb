/*
 * Keeps the O365 view model consistent and validates it. The constructor turns property
 * expressions into name strings, registers the license rule and subscribes to the model's
 * PropertyChanged. After that, a change to one radio flag rewrites its complement, and a change to
 * any field checkbox recomputes DisplayOnlySpecificFieldsChecked. The parameterless UpdateModel
 * runs all three syncs together, and the view calls it before binding.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365
{
	internal class Presenter : PresenterBase<ViewModel>
	{
		/// <summary>
		/// Turns a property expression into the property's name. These names are compared with
		/// PropertyChangedEventArgs.PropertyName and also serve as error scopes.
		/// </summary>
		private static readonly Func<Expression<Func<ViewModel, Object>>, String> scope =
			ViewModelBase.GetPropertyName;

		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		private readonly String tenantScope;
		private readonly String locationScope;
		private readonly String signInScope;
		private readonly String licensesScope;
		private readonly String[] checkboxesScope;

		private readonly String showAllScope;
		private readonly String showSpecifiedScope;

		private readonly String selectedLicensesScope;

		public Presenter(ViewModel model) : base(model)
		{
			tenantScope = scope(m => m.TenantChecked);
			locationScope = scope(m => m.LocationChecked);
			signInScope = scope(m => m.SignInStatusChecked);
			licensesScope = scope(m => m.LicensesChecked);
			checkboxesScope = new[] {tenantScope, locationScope, signInScope, licensesScope};

			showAllScope = scope(m => m.ShowAllChecked);
			showSpecifiedScope = scope(m => m.ShowSpecifiedChecked);

			selectedLicensesScope = scope(m => m.Licenses);

			// The rule is keyed to the Licenses checkbox, but the error it builds is scoped to the
			// Licenses list property, so the balloon points at the list.
			Rules.Add(licensesScope, ValidateSelectedLicenses);

			Model.PropertyChanged += UpdateModel;
		}


		/// <summary>
		/// Returns an error only when specific fields are shown, Licenses is checked, ShowAll is
		/// off and no license is selected; every other combination yields null.
		/// </summary>
		private IErrorInfo ValidateSelectedLicenses(string scope)
		{
			if (Model == null)
			{
				return null;
			}

			if (!Model.DisplayOnlySpecificFieldsChecked)
			{
				return null;
			}

			if (!Model.LicensesChecked)
			{
				return null;
			}

			if (Model.ShowAllChecked)
			{
				return null;
			}

			if (Model.Licenses.Count > 0)
			{
				return null;
			}

			// IsFormValidation chooses between the form-level and the section-level wording of the
			// same error.
			string text = Model.IsFormValidation
				? Resources.Strings.FormErrorText_NoLicensesSelected
				: Resources.Strings.SectionErrorText_NoLicensesSelected;

			IErrorInfo error = ErrorInfo.CreateError(selectedLicensesScope,
				Resources.Strings.SectionErrorTitle_NoLicensesSelected, text);
			return error;
		}

		/// <summary>
		/// Order matters: ShowSpecified is set from ShowAll first, so UpdateShowAll then only
		/// mirrors it and ShowAll wins. For example, both false gives ShowSpecified true and
		/// ShowAll false.
		/// </summary>
		public void UpdateModel()
		{
			UpdateDisplayOnlySpecificFields();
			UpdateShowSpecified();
			UpdateShowAll();
		}

		internal void UpdateModel(Object sender, PropertyChangedEventArgs e)
		{
			// When "ShowAll" and "ShowSpecified" are considered a single source setting
			// it's MANDATORY that "ShowSpecified" is updated when "ShowAll" is changed
			// and vise versa, to avoid validation incosistency.
			String propertyName = e.PropertyName;
			if (showAllScope.Equals(propertyName, oic))
			{
				UpdateShowSpecified();
			}
			else if (showSpecifiedScope.Equals(propertyName, oic))
			{
				UpdateShowAll();
			}

			else if (checkboxesScope.Contains(propertyName, StringComparer.OrdinalIgnoreCase))
			{
				UpdateDisplayOnlySpecificFields();
			}
		}

		private void UpdateShowAll()
		{
			if (Model == null)
			{
				return;
			}

			Model.ShowAllChecked = !Model.ShowSpecifiedChecked;
		}

		//Update ShowSpecified based on ShowAll to keep these settings in sync
		//because they are considered one entity and ShowSpecified is the only value
		//persisted IN the source.
		private void UpdateShowSpecified()
		{
			if (Model == null)
			{
				return;
			}

			Model.ShowSpecifiedChecked = !Model.ShowAllChecked;
		}

		//Update DisplayOnlySpecificFields based on checkboxesChecked
		private void UpdateDisplayOnlySpecificFields()
		{
			if (Model == null)
			{
				return;
			}

			// For example, only Location checked gives true; all four unchecked gives false, which
			// also turns the license rule off.
			Boolean b = Model.TenantChecked | Model.LocationChecked | Model.SignInStatusChecked | Model.LicensesChecked;
			Model.DisplayOnlySpecificFieldsChecked = b;
		}
	}
}
