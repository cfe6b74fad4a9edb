/*
 * Holds three flags and the criteria dialog's model for the members section view. Each flag setter
 * goes through Set with change arguments built once, so bound controls and the presenter are told
 * of changes.
 */
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control
{
	internal class ViewModel : ViewModelBase, IViewModel, IWinModel
	{
		private bool allowEditing;
		private bool filterDisplayed;
		private bool specifyCriteriaEnabled;

		public bool AllowEditing
		{
			get
			{
				return allowEditing;
			}
			set
			{
				Set(ref allowEditing, value, allowEditingChangedArgs);
			}
		}

		public bool FilterDisplayed
		{
			get
			{
				return filterDisplayed;
			}
			set
			{
				Set(ref filterDisplayed, value, filterDisplayedChangedArgs);
			}
		}

		/// <summary>
		/// Written by the presenter from FilterDisplayed; the view binds it to the button's Enabled
		/// state.
		/// </summary>
		public bool SpecifyCriteriaEnabled
		{
			get
			{
				return specifyCriteriaEnabled;
			}
			set
			{
				Set(ref specifyCriteriaEnabled, value, specifyCriteriaEnabledChangedArgs);
			}
		}

		/// <summary>
		/// Raises no change event; the view hands this same instance to the criteria dialog and
		/// writes the results back into it.
		/// </summary>
		public Dialogs.CriteriaDialog.ViewModel CriteriaDialogModel { get; set; }

		/// <summary>
		/// Built once from IViewModel lambdas and reused for every change; the presenter matches on
		/// the property name these carry.
		/// </summary>
		private static readonly PropertyChangedEventArgs allowEditingChangedArgs
			= CreateArgs<IViewModel>(m => m.AllowEditing);

		private static readonly PropertyChangedEventArgs filterDisplayedChangedArgs
			= CreateArgs<IViewModel>(m => m.FilterDisplayed);

		private static readonly PropertyChangedEventArgs specifyCriteriaEnabledChangedArgs
			= CreateArgs<IViewModel>(m => m.SpecifyCriteriaEnabled);
	}
}
