/*
 * A presenter for the move-mailbox settings that keeps derived fields of its view model in step
 * with the user's choices and validates the entered values. The constructor registers one
 * validation rule per checked property and subscribes to the model's PropertyChanged event. Each
 * change is routed by property name to the update methods that recompute panel enabled flags,
 * storage display names and clear-button flags. UpdateModel() runs every update once for a full
 * refresh, and the Set and Clear methods write storage choices back into the model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Resources;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
	internal class Presenter : PresenterBase<ViewModel>
	{
		/// <summary>
		/// Property names are matched case-insensitively, so a change notification matches its
		/// scope regardless of letter case.
		/// </summary>
		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// Modes in which a primary-mailbox target database applies; UpdateTargetDbPanel checks the
		/// current mode against this list.
		/// </summary>
		private static readonly MoveMailboxMode[] primaryModes = new MoveMailboxMode[]
		{
			MoveMailboxMode.PrimaryAndArchive,
			MoveMailboxMode.PrimaryOnly,
		};

		/// <summary>
		/// Modes in which an archive database applies; UpdateArchiveDbPanel checks the current mode
		/// against this list.
		/// </summary>
		private static readonly MoveMailboxMode[] archiveModes = new MoveMailboxMode[]
		{
			MoveMailboxMode.PrimaryAndArchive,
			MoveMailboxMode.ArchiveOnly,
		};

		//
		// Scopes
		//

		private string targetDbHideFromUIScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbHideFromUI);
		/// <summary>
		/// Each scope is a view-model property name, used both as a validation rule key and to
		/// match PropertyChanged names in the change handler.
		/// </summary>
		private string modeScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.Mode);
		private string modeHideFromUIScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.ModeHideFromUI);
		private string targetDbEnabledScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbEnabled);
		private string targetDbSelectOptionScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbSelectOption);
		private string targetDbIdScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbId);
		private string targetDbClearEnabledScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbClearEnabled);
		private string archiveDbEnabledScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.ArchiveDbEnabled);
		private string archiveDbSelectOptionScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.ArchiveDbSelectOption);
		private string archiveDbIdScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.ArchiveDbId);
		private string archiveDbClearEnabledScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.ArchiveDbClearEnabled);
		private string archiveDbHideFromUIScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.ArchiveDbHideFromUI);
		private string badItemLimitScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.BadItemLimit);
		private string largeItemLimitScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.LargeItemLimit);

		public Presenter(ViewModel model, string configurationTypeInit)
			: base(model)
		{
			// The configuration type is passed to Helper.GetStorageDisplayName when building both
			// database display names.
			this.ConfigurationType = configurationTypeInit;

			// Only the two hide-from-UI flags and the two item limits get validation rules; the
			// other scopes serve only change routing.
			this.Rules.Add(this.targetDbHideFromUIScope, this.ValidateTargetDbHideFromUI);
			this.Rules.Add(this.archiveDbHideFromUIScope, this.ValidateArchiveDbHideFromUI);
			this.Rules.Add(this.badItemLimitScope, this.ValidateBadItemLimit);
			this.Rules.Add(this.largeItemLimitScope, this.ValidateLargeItemLimit);

			// From here on, every model property change goes through the private UpdateModel
			// handler.
			this.Model.PropertyChanged += this.UpdateModel;
		}

		internal string ConfigurationType { get; private set; }

		private IErrorInfo ValidateTargetDbHideFromUI(string scope)
		{
			if (this.Model == null)
			{
				return null;
			}

			if (!this.Model.TargetDbEnabled)
			{
				return null; // No warning if not applicable at all
			}

			if (StorageSelectOption.Specified == this.Model.TargetDbSelectOption)
			{
				return null; // No warning if explicit db is selected
			}

			if (!this.Model.TargetDbHideFromUI)
			{
				return null; // No warning since there's at least one accessible db
			}

			// A warning is raised only when the panel is enabled, the database is left to
			// automatic choice, and the hide flag is set.
			return ErrorInfo.CreateError(
				scope,
				Strings.TargetDbEmptyWarningTitle,
				Strings.TargetDbEmptyWarningText);
		}

		private IErrorInfo ValidateArchiveDbHideFromUI(string scope)
		{
			if (this.Model == null)
			{
				return null;
			}

			if (!this.Model.ArchiveDbEnabled)
			{
				return null; // No warning if not applicable at all
			}

			if (StorageSelectOption.Specified == this.Model.ArchiveDbSelectOption)
			{
				return null; // No warning if explicit db is selected
			}

			if (!this.Model.ArchiveDbHideFromUI)
			{
				return null; // No warning since there's at least one accessible db
			}

			return ErrorInfo.CreateError(
				scope,
				Strings.ArchiveDbEmptyWarningTitle,
				Strings.ArchiveDbEmptyWarningText);
		}


		private IErrorInfo ValidateBadItemLimit(string scope)
		{
			if (this.Model == null)
			{
				return null;
			}

			// Empty text is reported as an empty-field error before any parsing is attempted.
			if (string.IsNullOrEmpty(this.Model.BadItemLimit))
			{
				return ErrorInfo.CreateError(
					scope,
					Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.EmptyFieldTitleText,
					Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.EmptyFieldTooltipText);
			}

			// The text is parsed leniently, so "12a" is read as 12 rather than rejected.
			UInt64 value = GetUInt64(this.Model.BadItemLimit);
			// Values up to 2147483647 pass; for example, 20 nines overflow UInt64, are trimmed to
			// 19 nines, and then fail this check.
			if (value <= Int32.MaxValue)
			{
				return null;
			}

			// The message shows the text exactly as entered, next to the upper limit.
			string description = string.Format(
				Thread.CurrentThread.CurrentUICulture,
				Strings.NumericLimitsWarningTemplate,
				this.Model.BadItemLimit,
				Int32.MaxValue);
			return ErrorInfo.CreateError(
				scope,
				Strings.NumericLimitsWarningTitle,
				description);
		}

		private IErrorInfo ValidateLargeItemLimit(string scope)
		{
			if (this.Model == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(this.Model.LargeItemLimit))
			{
				return ErrorInfo.CreateError(
					scope,
					Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.EmptyFieldTitleText,
					Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.EmptyFieldTooltipText);
			}

			// The same lenient parsing and 2147483647 bound as for the bad item limit apply here.
			UInt64 value = GetUInt64(this.Model.LargeItemLimit);
			if (value <= Int32.MaxValue)
			{
				return null;
			}

			string description = string.Format(
				Thread.CurrentThread.CurrentUICulture,
				Strings.NumericLimitsWarningTemplate,
				this.Model.LargeItemLimit,
				Int32.MaxValue);
			return ErrorInfo.CreateError(
				scope,
				Strings.NumericLimitsWarningTitle,
				description);
		}

		/// <summary>
		/// Returns the longest parseable prefix of the text as an unsigned number, or 0 when no
		/// prefix parses.
		/// </summary>
		private static UInt64 GetUInt64(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return 0;
			}
			UInt64 result;
			// Invariant culture with NumberStyles.Any accepts signs, group separators and similar
			// formatting, so "1,000" reads as 1000.
			if (!UInt64.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
			{
				// On failure the last character is dropped and parsing is retried recursively,
				// ending at the empty string, which yields 0. For example, "-1" fails as unsigned,
				// then "-" fails, then "" gives 0.
				result = GetUInt64(value.Substring(0, value.Length - 1));
			}
			return result;
		}

		#region Model Update methods

		/// <summary>
		/// Recomputes every derived field. Panels run first so the enabled and clear flags are set
		/// before the display names are built.
		/// </summary>
		public void UpdateModel()
		{
			this.UpdateTargetDbPanel();
			this.UpdateArchiveDbPanel();

			this.UpdateTargetDbDisplayName();
			this.UpdateTargetDbClear();

			this.UpdateArchiveDbDisplayName();
			this.UpdateArchiveDbClear();
		}

		private void UpdateModel(object sender, PropertyChangedEventArgs e)
		{
			string name = e.PropertyName;

			// A change to the mode or its hide flag can enable or disable both panels, so both
			// panels and both clear flags are recomputed.
			if (this.modeScope.Equals(name, oic)
				|| this.modeHideFromUIScope.Equals(name, oic))
			{
				this.UpdateTargetDbPanel();
				this.UpdateTargetDbClear();
				this.UpdateArchiveDbPanel();
				this.UpdateArchiveDbClear();
			}
			else if (this.targetDbEnabledScope.Equals(name, oic))
			{
				this.UpdateTargetDbPanel();
			}
			else if (this.targetDbIdScope.Equals(name, oic)
					|| this.targetDbSelectOptionScope.Equals(name, oic))
			{
				this.UpdateTargetDbDisplayName();
				this.UpdateTargetDbClear();
			}
			else if (this.targetDbClearEnabledScope.Equals(name, oic))
			{
				this.UpdateTargetDbClear();
			}
			else if (this.archiveDbEnabledScope.Equals(name, oic))
			{
				this.UpdateArchiveDbPanel();
			}
			else if (this.archiveDbIdScope.Equals(name, oic)
					|| this.archiveDbSelectOptionScope.Equals(name, oic))
			{
				this.UpdateArchiveDbDisplayName();
				this.UpdateArchiveDbClear();
			}
			else if (this.archiveDbClearEnabledScope.Equals(name, oic))
			{
				this.UpdateArchiveDbClear();
			}
		}

		private void UpdateTargetDbClear()
		{
			// Clearing is offered only when a database was explicitly specified; the Auto option
			// has nothing to clear.
			this.Model.TargetDbClearEnabled = (StorageSelectOption.Specified == this.Model.TargetDbSelectOption);
		}

		private void UpdateArchiveDbClear()
		{
			this.Model.ArchiveDbClearEnabled = (StorageSelectOption.Specified == this.Model.ArchiveDbSelectOption);
		}

		private void UpdateArchiveDbDisplayName()
		{
			// The display text depends on the select option, the id and the configuration type
			// together.
			this.Model.ArchiveDbDisplay =
				Helper.GetStorageDisplayName(
					this.Model.ArchiveDbSelectOption,
					this.Model.ArchiveDbId,
					this.ConfigurationType);
		}

		private void UpdateTargetDbDisplayName()
		{
			this.Model.TargetDbDisplay =
				Helper.GetStorageDisplayName(
					this.Model.TargetDbSelectOption,
					this.Model.TargetDbId,
					this.ConfigurationType);
		}

		private void UpdateTargetDbPanel()
		{
			// The target panel stays enabled whenever the mode is visible to the user. When the
			// mode is hidden, it is enabled only for a primary mode; for example, ArchiveOnly with
			// the mode hidden disables it.
			this.Model.TargetDbEnabled = primaryModes.Contains(this.Model.Mode) || !this.Model.ModeHideFromUI;
			this.UpdateTargetDbClear();
		}

		private void UpdateArchiveDbPanel()
		{
			// Mirrors the target panel rule: with the mode hidden, PrimaryOnly disables the
			// archive panel.
			this.Model.ArchiveDbEnabled = archiveModes.Contains(this.Model.Mode) || !this.Model.ModeHideFromUI;
			this.UpdateArchiveDbClear();
		}

		#endregion

		/// <summary>
		/// The option and the id are written in two separate property sets, so each triggers its
		/// own change notification.
		/// </summary>
		public void SetTargetDbOptions(StorageSelectOption selectOption, string storageId)
		{
			this.Model.TargetDbSelectOption = selectOption;
			this.Model.TargetDbId = storageId;
		}

		public void SetArchiveDbOptions(StorageSelectOption selectOption, string storageId)
		{
			this.Model.ArchiveDbSelectOption = selectOption;
			this.Model.ArchiveDbId = storageId;
		}

		public void ClearTargetDb()
		{
			// Resets to automatic selection with an empty id. When the model reports these
			// changes, the handler refreshes the display name and turns the clear flag off.
			this.SetTargetDbOptions(StorageSelectOption.Auto, String.Empty);
		}

		public void ClearArchDb()
		{
			// Same reset as ClearTargetDb, applied to the archive database.
			this.SetArchiveDbOptions(StorageSelectOption.Auto, String.Empty);
		}
	}
}
