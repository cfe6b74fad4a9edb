using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
	using System.ComponentModel;

	using Daldalio.Adaxes.WinForms.Common.MVP;

	/// <summary>
	/// Distinguished name string editor view-model implementation.
	/// </summary>
	internal class ViewModel : ViewModelBase, IViewModel
	{
		/// <summary>
		/// The change args are built once per property and shared by every instance, so raising a
		/// change notification allocates nothing.
		/// </summary>
		private static readonly PropertyChangedEventArgs specificDnCheckedChangeArgs = CreateArgs<IViewModel>(m => m.BaseContainerDNChecked);

		/// <summary>The backing field of the <see cref="BaseContainerDNChecked"/> property.</summary>
		private bool baseContainerDNChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [specific directory path checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [specific directory path checked]; otherwise, <c>false</c>.
		/// </value>
		public bool BaseContainerDNChecked
		{
			get
			{
				return this.baseContainerDNChecked;
			}

			set
			{
				// The setter goes through the base Set helper with the matching args, so every
				// bound control hears about the change. Keep each args field paired with its own
				// property when you add or rename one.
				this.Set(ref this.baseContainerDNChecked, value, specificDnCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs specificDnChangeArgs = CreateArgs<IViewModel>(m => m.BaseContainerDN);

		/// <summary>The backing field of the <see cref="BaseContainerDN"/> property.</summary>
		private string baseContainerDN;

		/// <summary>
		/// Gets or sets the specific directory path.
		/// </summary>
		/// <value>
		/// The specific directory path.
		/// </value>
		public string BaseContainerDN
		{
			get
			{
				return this.baseContainerDN;
			}

			set
			{
				this.Set(ref this.baseContainerDN, value, specificDnChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs objectTypesCheckedChangeArgs = CreateArgs<IViewModel>(m => m.ObjectTypesChecked);

		/// <summary>The backing field of the <see cref="ObjectTypesChecked"/> property.</summary>
		private bool objectTypesChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [object types checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [object types checked]; otherwise, <c>false</c>.
		/// </value>
		public bool ObjectTypesChecked
		{
			get
			{
				return this.objectTypesChecked;
			}

			set
			{
				this.Set(ref this.objectTypesChecked, value, objectTypesCheckedChangeArgs);
			}
		}

		/// <summary>
		/// UsersCheckState is a CheckState, not a bool, so the users box can also show an
		/// indeterminate state alongside the enabled and disabled sub-options.
		/// </summary>
		private static readonly PropertyChangedEventArgs usersCheckStateChangeArgs = CreateArgs<IViewModel>(m => m.UsersCheckState);

		/// <summary>The backing field of the <see cref="UsersCheckState"/> property.</summary>
		private CheckState usersCheckState;

		/// <summary>
		/// Gets or sets the state of the users check.
		/// </summary>
		/// <value>
		/// The state of the users check.
		/// </value>
		public CheckState UsersCheckState
		{
			get
			{
				return this.usersCheckState;
			}

			set
			{
				this.Set(ref this.usersCheckState, value, usersCheckStateChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs usersEnabledCheckedChangeArgs = CreateArgs<IViewModel>(m => m.UsersEnabledChecked);

		/// <summary>The backing field of the <see cref="UsersEnabledChecked"/> property.</summary>
		private bool usersEnabledChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [users enabled checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [users enabled checked]; otherwise, <c>false</c>.
		/// </value>
		public bool UsersEnabledChecked
		{
			get
			{
				return this.usersEnabledChecked;
			}

			set
			{
				this.Set(ref this.usersEnabledChecked, value, usersEnabledCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs usersDisabledCheckedChangeArgs = CreateArgs<IViewModel>(m => m.UsersDisabledChecked);

		/// <summary>The backing field of the <see cref="UsersDisabledChecked"/> property.</summary>
		private bool usersDisabledChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [users disabled checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [users disabled checked]; otherwise, <c>false</c>.
		/// </value>
		public bool UsersDisabledChecked
		{
			get
			{
				return this.usersDisabledChecked;
			}

			set
			{
				this.Set(ref this.usersDisabledChecked, value, usersDisabledCheckedChangeArgs);
			}
		}

		/// <summary>
		/// GroupsCheckState is also a CheckState, so the groups box can show an indeterminate state
		/// alongside the security and distribution sub-options.
		/// </summary>
		private static readonly PropertyChangedEventArgs groupsCheckStateChangeArgs = CreateArgs<IViewModel>(m => m.GroupsCheckState);

		/// <summary>The backing field of the <see cref="GroupsCheckState"/> property.</summary>
		private CheckState groupsCheckState;

		/// <summary>
		/// Gets or sets the state of the groups check.
		/// </summary>
		/// <value>
		/// The state of the groups check.
		/// </value>
		public CheckState GroupsCheckState
		{
			get
			{
				return this.groupsCheckState;
			}

			set
			{
				this.Set(ref this.groupsCheckState, value, groupsCheckStateChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs securityCheckedChangeArgs = CreateArgs<IViewModel>(m => m.SecurityChecked);

		/// <summary>The backing field of the <see cref="SecurityChecked"/> property.</summary>
		private bool securityChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [security checked].
		/// </summary>
		/// <value>
		///   <c>true</c> if [security checked]; otherwise, <c>false</c>.
		/// </value>
		public bool SecurityChecked
		{
			get
			{
				return this.securityChecked;
			}

			set
			{
				this.Set(ref this.securityChecked, value, securityCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs distributionCheckedChangeArgs = CreateArgs<IViewModel>(m => m.DistributionChecked);

		/// <summary>The backing field of the <see cref="DistributionChecked"/> property.</summary>
		private bool distributionChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [distribution checked].
		/// </summary>
		/// <value>
		///   <c>true</c> if [distribution checked]; otherwise, <c>false</c>.
		/// </value>
		public bool DistributionChecked
		{
			get
			{
				return this.distributionChecked;
			}

			set
			{
				this.Set(ref this.distributionChecked, value, distributionCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs contactsCheckedChangeArgs = CreateArgs<IViewModel>(m => m.ContactsChecked);

		/// <summary>The backing field of the <see cref="ContactsChecked"/> property.</summary>
		private bool contactsChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [contacts checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [contacts checked]; otherwise, <c>false</c>.
		/// </value>
		public bool ContactsChecked
		{
			get
			{
				return this.contactsChecked;
			}

			set
			{
				this.Set(ref this.contactsChecked, value, contactsCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs computersCheckedChangeArgs = CreateArgs<IViewModel>(m => m.ComputersChecked);

		/// <summary>The backing field of the <see cref="ComputersChecked"/> property.</summary>
		private bool computersChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [computers checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [computers checked]; otherwise, <c>false</c>.
		/// </value>
		public bool ComputersChecked
		{
			get
			{
				return this.computersChecked;
			}

			set
			{
				this.Set(ref this.computersChecked, value, computersCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs showAllObjectTypesCheckedChangeArgs = CreateArgs<IViewModel>(m => m.ShowAllObjectTypesChecked);

		/// <summary>The backing field of the <see cref="ShowAllObjectTypesChecked"/> property.</summary>
		private bool showAllObjectTypesChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [show all object types checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [show all object types checked]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowAllObjectTypesChecked
		{
			get
			{
				return this.showAllObjectTypesChecked;
			}

			set
			{
				this.Set(ref this.showAllObjectTypesChecked, value, showAllObjectTypesCheckedChangeArgs);
			}
		}

		/// <summary>
		/// ObjectTypes and ObjectTypesString are separate properties. Setting one does not update
		/// the other, so code that changes one must keep the other in step.
		/// </summary>
		private static readonly PropertyChangedEventArgs objectTypesChangeArgs = CreateArgs<IViewModel>(m => m.ObjectTypes);

		/// <summary>The backing field of the <see cref="ObjectTypes"/> property.</summary>
		private string[] objectTypes;

		/// <summary>
		/// Gets or sets the object types.
		/// </summary>
		/// <value>
		/// The object types.
		/// </value>
		public string[] ObjectTypes
		{
			get
			{
				return this.objectTypes;
			}

			set
			{
				// Unlike the other setters, this one stores the value and raises the notification
				// on every assignment, even when the same array is assigned again. Listeners must
				// therefore cope with repeated notifications. The array is stored by reference, so
				// changing its elements afterwards raises no notification.
				this.objectTypes = value;
				this.NotifyPropertyChanged(objectTypesChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs objectTypesStringChangeArgs = CreateArgs<IViewModel>(m => m.ObjectTypesString);

		/// <summary>The backing field of the <see cref="ObjectTypesString"/> property.</summary>
		private string objectTypesString;

		/// <summary>
		/// Gets or sets the object types string.
		/// </summary>
		/// <value>
		/// The object types string.
		/// </value>
		public string ObjectTypesString
		{
			get
			{
				return this.objectTypesString;
			}

			set
			{
				this.Set(ref this.objectTypesString, value, objectTypesStringChangeArgs);
			}
		}

		/// <summary>
		/// LdapFilterChecked and LdapFilter are independent values. Clearing the check leaves the
		/// filter text in place.
		/// </summary>
		private static readonly PropertyChangedEventArgs ldapFilterCheckedChangeArgs = CreateArgs<IViewModel>(m => m.LdapFilterChecked);

		/// <summary>The backing field of the <see cref="LdapFilterChecked"/> property.</summary>
		private bool ldapFilterChecked;

		/// <summary>
		/// Gets or sets a value indicating whether [LDAP filter checked].
		/// </summary>
		/// <value>
		/// <c>true</c> if [LDAP filter checked]; otherwise, <c>false</c>.
		/// </value>
		public bool LdapFilterChecked
		{
			get
			{
				return this.ldapFilterChecked;
			}

			set
			{
				this.Set(ref this.ldapFilterChecked, value, ldapFilterCheckedChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs ldapFilterChangeArgs = CreateArgs<IViewModel>(m => m.LdapFilter);

		/// <summary>The backing field of the <see cref="LdapFilter"/> property.</summary>
		private string ldapFilter;

		/// <summary>
		/// Gets or sets the LDAP filter.
		/// </summary>
		/// <value>
		/// The LDAP filter.
		/// </value>
		public string LdapFilter
		{
			get
			{
				return this.ldapFilter;
			}

			set
			{
				this.Set(ref this.ldapFilter, value, ldapFilterChangeArgs);
			}
		}

		private static readonly PropertyChangedEventArgs doNotAutoSearchChangeArgs = CreateArgs<IViewModel>(m => m.DoNotAutoSearch);

		/// <summary>The backing field of the <see cref="DoNotAutoSearch"/> property.</summary>
		private bool doNotAutoSearch;

		/// <summary>
		/// Gets or sets a value indicating whether [do not automatically search].
		/// </summary>
		/// <value>
		///   <c>true</c> if [do not automatic search]; otherwise, <c>false</c>.
		/// </value>
		public bool DoNotAutoSearch
		{
			get
			{
				return this.doNotAutoSearch;
			}

			set
			{
				this.Set(ref this.doNotAutoSearch, value, doNotAutoSearchChangeArgs);
			}
		}
	}
}
