/*
 * Keeps the editable state of the create-mailbox control: Alias and the TargetDb values, each with
 * HideFromUI and UseValue flags, plus TargetDbDisplay, TargetDbId, TargetDbSelectOption and
 * TargetDbClearEnabled. Every setter stores its value through ViewModelBase.Set, together with the
 * matching cached args from the other part of this partial class. A change is therefore reported
 * under the right property's args. Fields start at the language defaults: null strings, false
 * flags and the default StorageSelectOption.
 */
using System.Linq.Expressions;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
    internal partial class ViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// The @ prefix is a verbatim identifier, so this names the same field that alias would.
        /// </summary>
        private string @alias;

        #region IViewModel members

        public string Alias
        {
            get { return @alias; }
            // Set receives the field by ref so it can write it. The args passed must be the ones
            // for this property, or the change would be reported under another name.
            set { Set(ref @alias, value, ViewModel.aliasChangedArgs); }
        }

        private bool aliasHideFromUI;

        public bool AliasHideFromUI
        {
            get { return this.aliasHideFromUI; }
            set { Set(ref aliasHideFromUI, value, ViewModel.aliasHideFromUIChangedArgs); }
        }

        private bool aliasUseValue;

        public bool AliasUseValue
        {
            get { return this.aliasUseValue; }
            set { Set(ref aliasUseValue, value, ViewModel.aliasUseValueChangedArgs); }
        }

        private string targetDbDisplay;

        public string TargetDbDisplay
        {
            get { return targetDbDisplay; }
            set { Set(ref targetDbDisplay, value, ViewModel.targetDbDisplayChangedArgs); }
        }

        private string targetDbId;

        public string TargetDbId
        {
            get { return targetDbId; }
            set { Set(ref targetDbId, value, ViewModel.targetDbIdChangedArgs); }
        }

        private StorageSelectOption targetDbSelectOption;

        public StorageSelectOption TargetDbSelectOption
        {
            get { return targetDbSelectOption; }
            set { Set(ref targetDbSelectOption, value, ViewModel.targetDbSelectOptionChangedArgs); }
        }

        private bool targetDbHideFromUI;

        public bool TargetDbHideFromUI
        {
            get { return this.targetDbHideFromUI; }
            set { Set(ref targetDbHideFromUI, value, ViewModel.targetDbHideFromUIChangedArgs); }
        }

        private bool targetDbUseValue;

        public bool TargetDbUseValue
        {
            get { return this.targetDbUseValue; }
            set { Set(ref targetDbUseValue, value, ViewModel.targetDbUseValueChangedArgs); }
        }

        private bool targetDbClearEnabled;

        public bool TargetDbClearEnabled
        {
            get { return targetDbClearEnabled; }
            set { Set(ref targetDbClearEnabled, value, ViewModel.targetDbClearEnabledChangedArgs); }
        }

        #endregion
    }
}
