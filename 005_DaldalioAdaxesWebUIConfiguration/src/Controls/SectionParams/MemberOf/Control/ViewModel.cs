/*
 * Bindable state of the MemberOf section. It holds three boolean properties that notify through
 * Set with cached event args, plus a reference to the criteria dialog's model. The view binds the
 * booleans to its checkboxes and button, and the presenter keeps SpecifyCriteriaEnabled in step
 * with FilterDisplayed.
 */
using System.ComponentModel;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs.CriteriaDialog;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Control
{
	internal class ViewModel : ViewModelBase, IViewModel, IWinModel
	{
		#region Fields

		/// <summary>
		/// Only bound to a checkbox; neither presenter reacts to it.
		/// </summary>
		private bool allowEditing;
		private bool filterDisplayed;
        private bool specifyCriteriaEnabled;

		// Property changed event args
		private static readonly PropertyChangedEventArgs allowEditingChangedArgs
			= CreateArgs((IViewModel m) => m.AllowEditing);

		/// <summary>
		/// Built once from IViewModel expressions and reused for every notification of that
		/// property.
		/// </summary>
		private static readonly PropertyChangedEventArgs filterDisplayedChangedArgs
			= CreateArgs((IViewModel m) => m.FilterDisplayed);
        private static readonly PropertyChangedEventArgs specifyCriteriaEnabledChangedArgs
            = CreateArgs((IViewModel m) => m.SpecifyCriteriaEnabled);

		#endregion Fields

		#region Constructors

		public ViewModel()
		{
		}

		#endregion Constructors

		#region Properties

		public bool AllowEditing
		{
			get { return allowEditing; }
			set { Set(ref allowEditing, value, allowEditingChangedArgs); }
		}

		public bool FilterDisplayed
		{
			get { return filterDisplayed; }
			set { Set(ref filterDisplayed, value, filterDisplayedChangedArgs); }
		}

        /// <summary>
        /// Derived by the presenter from FilterDisplayed rather than edited directly.
        /// </summary>
        public bool SpecifyCriteriaEnabled
        {
            get { return specifyCriteriaEnabled; }
            set { Set(ref specifyCriteriaEnabled, value, specifyCriteriaEnabledChangedArgs); }
        }

		/// <summary>
		/// Plain property with no change notification; the view reads it each time the criteria
		/// dialog opens.
		/// </summary>
		public Dialogs.CriteriaDialog.ViewModel CriteriaDialogModel { get; set; }

		#endregion Properties
	}
}
