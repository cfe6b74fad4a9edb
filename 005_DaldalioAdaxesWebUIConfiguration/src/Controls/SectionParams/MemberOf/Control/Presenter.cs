/*
 * Keeps the MemberOf section model's SpecifyCriteriaEnabled flag equal to FilterDisplayed. The
 * constructor subscribes to the model's PropertyChanged and re-syncs whenever FilterDisplayed
 * changes. The public UpdateModel lets the view sync once before its bindings go live.
 * ConfigurationType is only stored, and the view passes it on to the criteria dialog.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Interop.Adsi.Schema;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Control
{
	internal class Presenter : PresenterBase<ViewModel>
	{
		#region Constant Fields

		/// <summary>
		/// Used to match property names from change notifications, ignoring case.
		/// </summary>
		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		#endregion Constant Fields

		#region Fields

		// ViewModel property scope
		private string filterDisplayedScope
			= ViewModelBase.GetPropertyName((ViewModel vm) => vm.FilterDisplayed);

		#endregion Fields

		#region Constructors

		public Presenter(ViewModel model,
			string configurationType)
			: base(model)
		{
			ConfigurationType = configurationType;
			Model.PropertyChanged += UpdateModel;
		}

		#endregion Constructors

		#region Properties

		public string ConfigurationType { get; private set; }

		#endregion Properties

		#region Methods

		public void UpdateModel()
		{
			UpdateSpecifyCriteriaEnabled();
		}

		#endregion Methods

		private void UpdateModel(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			// Only FilterDisplayed changes matter here; notifications for AllowEditing or
			// SpecifyCriteriaEnabled fall through.
			if (filterDisplayedScope.Equals(propertyName, oic))
			{
				UpdateSpecifyCriteriaEnabled();
			}
		}

		private void UpdateSpecifyCriteriaEnabled()
		{
			if (Model == null)
			{
				return;
			}
			// Example: FilterDisplayed true makes SpecifyCriteriaEnabled true, which enables the
			// bound button.
			Model.SpecifyCriteriaEnabled = Model.FilterDisplayed;
		}
	}
}
