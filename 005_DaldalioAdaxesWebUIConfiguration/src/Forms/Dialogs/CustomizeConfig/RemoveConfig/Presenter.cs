/*
 * Keeps the enabled state of the Remove and OK buttons in step with the removal dialog's model,
 * and performs the in-memory removal of the selected configuration types. The constructor
 * subscribes to the model's PropertyChanged, so each property change reruns both enable rules.
 * RemoveSelected only moves types from the visible list into RemovedConfigs; nothing is deleted
 * here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Web.Administration;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.RemoveConfig
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Presenter", Justification = "This class is partial implementation of the form Presenter.")]
	internal class Presenter : PresenterBase<ViewModel>
	{
		/// <summary>
		/// Type names are compared case-insensitively, both when filtering the item list and when
		/// merging into RemovedConfigs.
		/// </summary>
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

		public Presenter(ViewModel model)
			: base(model)
		{
			Model.PropertyChanged += UpdateModel;
		}

        /// <summary>
        /// Public entry point for recomputing both button states. The dialog calls it right after
        /// the view's Init, and the view calls it whenever the item list changes.
        /// </summary>
        public void UpdateModel()
        {
			UpdateRemoveEnabled();
			UpdateOkButtonEnabled();
        }

		private void UpdateRemoveEnabled()
		{
			if (Model == null)
				return;

			// Example: with 3 configs and 2 selected, Remove is enabled. Selecting all 3, or
			// having only 1 config, disables it, so this button cannot empty the list.
			var removeButtonEnabled = Model.ConfigInfoItems.Count >= 2; // Can delete only if there are at least 2 configs
			removeButtonEnabled = removeButtonEnabled && !(Model.ConfigsToRemove.Count < 1); // Remove button should be disabled if nothing is chosen in the list.
			removeButtonEnabled = removeButtonEnabled && Model.ConfigInfoItems.Count > Model.ConfigsToRemove.Count; // Can remove configs until at least one will be left. 
			Model.RemoveButtonEnabled = removeButtonEnabled; // Enable Remove button only if there is chosen configurations and it is allowed to delete them.
		}

		private void UpdateOkButtonEnabled()
		{
			if (Model == null)
				return;

			// OK needs at least one type already moved into RemovedConfigs and also a non-empty
			// current selection.
			Model.OkButtonEnabled = Model.RemovedConfigs.Count >= 1 && Model.ConfigsToRemove.Count > 0;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "<Pending>")]
		private void UpdateModel(object sender, PropertyChangedEventArgs e)
		{
			UpdateRemoveEnabled();
			UpdateOkButtonEnabled();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "<Pending>")]
		public void RemoveSelected()
		{
			// Rechecks the computed rule so that a Delete key press cannot bypass the disabled
			// state.
			if (!Model.RemoveButtonEnabled)
				return;

			// Example: items A, B and C with ConfigsToRemove {"b"} leave A and C, and
			// RemovedConfigs gains "b". The Union with the ignore-case comparer drops a type that
			// is already present in another casing.
			var avaliableConfigsToRemove = Model.ConfigInfoItems.ToList();
			avaliableConfigsToRemove = avaliableConfigsToRemove
				.Where(i => !Model.ConfigsToRemove.Contains(i.Type, cmp))
				.ToList();

			Model.RemovedConfigs = new System.Collections.Generic.HashSet<string>(Model.RemovedConfigs.Union(Model.ConfigsToRemove, cmp));
			Model.ConfigInfoItems = new System.ComponentModel.BindingList<ConfigInfoItem>(avaliableConfigsToRemove);
		}

	}
}
