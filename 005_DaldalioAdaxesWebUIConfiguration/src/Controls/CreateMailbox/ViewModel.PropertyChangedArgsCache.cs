/*
 * Holds one shared PropertyChangedEventArgs for each bindable IViewModel property of the
 * create-mailbox view model. Each one is built once, in the static initializer, by passing
 * ViewModelBase.CreateArgs a lambda that selects that property. The setters in the other part of
 * this partial class hand these cached instances to Set, so no args object is built on each
 * assignment. A new bindable property needs its own matching field here.
 */
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.WinForms.Common.MVP;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
	partial class ViewModel
	{
		/// <summary>
		/// The lambda's parameter is typed as IViewModel, so each entry is tied to the interface
		/// property rather than to ViewModel's own member.
		/// </summary>
		private static readonly PropertyChangedEventArgs
			aliasChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.Alias);

		private static readonly PropertyChangedEventArgs
			aliasHideFromUIChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.AliasHideFromUI);

		private static readonly PropertyChangedEventArgs
			aliasUseValueChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.AliasUseValue);

		private static readonly PropertyChangedEventArgs
			targetDbDisplayChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.TargetDbDisplay);

		private static readonly PropertyChangedEventArgs
			targetDbIdChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.TargetDbId);

		private static readonly PropertyChangedEventArgs
			targetDbSelectOptionChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.TargetDbSelectOption);

		private static readonly PropertyChangedEventArgs
			targetDbHideFromUIChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.TargetDbHideFromUI);

		private static readonly PropertyChangedEventArgs
			targetDbUseValueChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.TargetDbUseValue);

		private static readonly PropertyChangedEventArgs
			targetDbClearEnabledChangedArgs = ViewModelBase
				.CreateArgs((IViewModel m) => m.TargetDbClearEnabled);
	}
}
