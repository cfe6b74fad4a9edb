/*
 * View model for the dialog that removes configurations. It holds the configuration list shown,
 * the enabled state of the Remove and OK buttons, the types queued for removal and the set of
 * types already removed. Each bindable property setter passes precomputed change arguments to
 * ViewModelBase.Set, except ConfigsToRemove, which decides for itself whether to notify.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.RemoveConfig
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Daldalio.Adaxes.WinForms.Common.MVP;

    internal class ViewModel : ViewModelBase, IViewModel
    {
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Change arguments are built once from property expressions and reused for every
        /// notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs configInfoItemsChangedArgs =
            ViewModelBase.CreateArgs<IViewModel>(m => m.ConfigInfoItems);

        private static readonly PropertyChangedEventArgs removeButtonEnabledChangedArgs =
            ViewModelBase.CreateArgs<IViewModel>(m => m.RemoveButtonEnabled);

        private static readonly PropertyChangedEventArgs okButtonEnabledChangedArgs =
            ViewModelBase.CreateArgs<IViewModel>(m => m.OkButtonEnabled);

        private static readonly PropertyChangedEventArgs configsToRemoveChangedArgs =
            ViewModelBase.CreateArgs<IViewModel>(m => m.ConfigsToRemove);

        private BindingList<ConfigInfoItem> configInfoItems;

        private bool removeButtonEnabled;

        private bool okButtonEnabled;

        private ReadOnlyCollection<string> configsToRemove;

        /// <summary>
        /// Types are compared ignoring case, so one type written in different cases counts once.
        /// </summary>
        private HashSet<string> removedConfigs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ViewModel()
        {
        }

        public BindingList<ConfigInfoItem> ConfigInfoItems
        {
            get { return this.configInfoItems; }
            set { this.Set(ref this.configInfoItems, value, configInfoItemsChangedArgs); }
        }

        public bool RemoveButtonEnabled
        {
            get { return this.removeButtonEnabled; }
            set { this.Set(ref this.removeButtonEnabled, value, removeButtonEnabledChangedArgs); }
        }

        public bool OkButtonEnabled
        {
            get { return this.okButtonEnabled; }
            set { this.Set(ref this.okButtonEnabled, value, okButtonEnabledChangedArgs); }
        }

        public ReadOnlyCollection<string> ConfigsToRemove
        {
            get
            {
                // Each read returns a new read-only wrapper around the stored list.
                return new ReadOnlyCollection<string>(this.configsToRemove);

            }

            set
            {
                // A null assignment is ignored and the previous list is kept.
                if (value == null)
                {
                    return;
                }

                // A change is found when there was no list, when the counts differ, or when the
                // old list has an entry missing from the new one, ignoring case. For example, old
                // {A, B} and new {a, b} is no change, while old {A, B} and new {a, c} is a change
                // because B is missing.
                bool hasChange = this.configsToRemove == null ||
                    (value.Count != this.configsToRemove.Count) ||
                    this.configsToRemove.Except(value, cmp).Any();

                // The new list is stored even when no change is found, so reads return its exact
                // casing and order, but no notification is raised.
                this.configsToRemove = value;
                if (hasChange)
                {
                    this.NotifyPropertyChanged(configsToRemoveChangedArgs);
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, replacing this set raises no change notification.
        /// </summary>
        public HashSet<string> RemovedConfigs
        {
            get { return this.removedConfigs; }
            set { this.removedConfigs = value; }
        }
    }
}
