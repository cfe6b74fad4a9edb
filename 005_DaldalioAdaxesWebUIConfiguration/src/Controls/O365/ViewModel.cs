using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365
{
	using System.ComponentModel;

	using Daldalio.Adaxes.WinForms.Common.MVP;

	/// <summary>
	/// MVP model of O365 user option view.
	/// </summary>
	internal class ViewModel : ViewModelBase, IViewModel
	{
		/// <exls-property name="DisplayOnlySpecificFieldsChecked" type="bool">
		/// <summary>
		/// Gets or sets whether to display only specific information in O365 user.
		/// </summary>
		/// </exls-property>
		public bool DisplayOnlySpecificFieldsChecked
		{
			// Reads the stored flag without side effects, so it is safe to call from a
			// PropertyChanged handler.
			get { return this.displayOnlySpecificFieldsChecked; }
			// The event args are built once per type against the IViewModel member, so the
			// property name reported to listeners comes from the interface. This class and
			// IViewModel must keep matching names.
			set { this.Set(ref this.displayOnlySpecificFieldsChecked, value, displayOnlySpecificFieldsCheckedChangedArgs); }
		}

		/// <summary>
		/// All backing flags start false, so a new model shows every option unchecked until the
		/// caller assigns values.
		/// </summary>
		private bool displayOnlySpecificFieldsChecked;

		/// <exls-property name="TenantChecked" type="bool">
		/// <summary>
		/// Gets a value indicating whether [tenant checked].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [tenant checked]; otherwise, <c>false</c>.
		/// </value>
		/// </exls-property>
		public bool TenantChecked
		{
			get { return this.tenantChecked; }
			set { this.Set(ref this.tenantChecked, value, tenantCheckedChangedArgs); }
		}

		private bool tenantChecked;

		/// <exls-property name="LocationChecked" type="bool">
		/// <summary>
		/// Gets a value indicating whether [location checked].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [location checked]; otherwise, <c>false</c>.
		/// </value>
		/// </exls-property>
		public bool LocationChecked
		{
			get { return this.locationChecked; }
			set { this.Set(ref this.locationChecked, value, locationCheckedChangedArgs); }
		}

		private bool locationChecked;

		/// <exls-property name="SignInStatusChecked" type="bool">
		/// <summary>
		/// a value indicating whether [sign in status checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [sign in status checked]; otherwise, <c>false</c>.
		/// </value>
		/// </exls-property>
		public bool SignInStatusChecked
		{
			get { return this.signInStatusChecked; }
			set { this.Set(ref this.signInStatusChecked, value, signInStatusCheckedChangedArgs); }
		}

		private bool signInStatusChecked;

		/// <exls-property name="LicensesChecked" type="bool">
		/// <summary>
		/// Gets a value indicating whether [licenses checked].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [licenses checked]; otherwise, <c>false</c>.
		/// </value>
		/// </exls-property>
		public bool LicensesChecked
		{
			get { return this.licensesChecked; }
			// This flag is stored apart from the Licenses list, so clearing it leaves the list as
			// it is.
			set { this.Set(ref this.licensesChecked, value, licensesCheckedChangedArgs); }
		}

		private bool licensesChecked;

		/// <exls-property name="ShowAllChecked" type="bool">
		/// <summary>
		/// Gets a value indicating whether [show all checked].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [show all checked]; otherwise, <c>false</c>.
		/// </value>
		/// </exls-property>
		public bool ShowAllChecked
		{
			get { return this.showAllChecked; }
			// ShowAllChecked and ShowSpecifiedChecked are stored independently. This class never
			// clears one when the other is set, so any either-or rule has to live in the view or
			// presenter.
			set { this.Set(ref this.showAllChecked, value, showAllCheckedChangedArgs); }
		}

		private bool showAllChecked;

		/// <exls-property name="ShowSpecifiedChecked" type="bool">
		/// <summary>
		/// Gets a value indicating whether [show specified checked].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [show specified checked]; otherwise, <c>false</c>.
		/// </value>
		/// </exls-property>
		public bool ShowSpecifiedChecked
		{
			get { return this.showSpecifiedChecked; }
			set { this.Set(ref this.showSpecifiedChecked, value, showSpecifiedCheckedChangedArgs); }
		}

		private bool showSpecifiedChecked;


		/// <exls-property name="Licenses" type="List&lt;string&gt;">
		/// <summary>
		/// Gets or sets the list of licenses.
		/// </summary>
		/// </exls-property>
		public List<string> Licenses
		{
			get { return this.licenses; }
			// Unlike the flags, this setter stores the reference without copying. It notifies on
			// every assignment, even when the same list or null is assigned again.
			set
			{
				this.licenses = value;
				// Calls such as Add or Remove on the list do not pass through this setter and
				// raise no notification. Assign the list again to publish such edits.
				this.NotifyPropertyChanged(licensesChangedArgs);
			}
		}

		/// <summary>
		/// Null until assigned, so readers must allow for a missing list.
		/// </summary>
		private List<string> licenses;

		/// <summary>
		/// Gets or sets whether to validate form.
		/// </summary>
		internal bool IsFormValidation { get; set; }


		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="DisplayOnlySpecificFieldsChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs displayOnlySpecificFieldsCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.DisplayOnlySpecificFieldsChecked);
		
		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="TenantChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs tenantCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.TenantChecked);
	
		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="LocationChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs locationCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.LocationChecked);

		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="SignInStatusChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs signInStatusCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.SignInStatusChecked);

		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="LicensesChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs licensesCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.LicensesChecked);

		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="ShowAllChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs showAllCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.ShowAllChecked);

		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="ShowSpecifiedChecked"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs showSpecifiedCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.ShowSpecifiedChecked);

		/// <exls-property name="" type="PropertyChangedEventArgs">
		/// <summary>
		/// Arguments for <see cref="Licenses"/> value changed event.
		/// </summary>
		/// </exls-property>
		private static readonly PropertyChangedEventArgs licensesChangedArgs =
			CreateArgs<IViewModel>(m => m.Licenses);
	}
}
