/*
 * Keeps the model's SpecifyCriteriaEnabled flag equal to its FilterDisplayed flag, both when
 * UpdateModel is called directly and whenever the model reports a FilterDisplayed change. The
 * constructor subscribes to the model's PropertyChanged and keeps the configuration type for the
 * criteria dialog.
 */
using System;
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control
{
	internal class Presenter : PresenterBase<ViewModel>
	{
		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;
		private string filterDisplayedScope;

		public Presenter(ViewModel model, string configurationType) : base(model)
		{
			// The FilterDisplayed property name is taken from a lambda once, so each change event
			// needs only a string compare.
			filterDisplayedScope = ViewModel.GetPropertyName<ViewModel>(m => m.FilterDisplayed);
			ConfigurationType = configurationType;
			base.Model.PropertyChanged += UpdateModel;
		}

		public string ConfigurationType { get; private set; }

		public void UpdateModel()
		{
			UpdateSpecifyCriteriaEnabled();
		}

		private void UpdateModel(object sender, PropertyChangedEventArgs e)
		{
			string scope = e.PropertyName;
			// Changes to any other property, including SpecifyCriteriaEnabled itself, are ignored,
			// so the write below doesn't re-enter this handler.
			if (filterDisplayedScope.Equals(scope, oic))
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

			Model.SpecifyCriteriaEnabled = Model.FilterDisplayed;
		}
	}
}
