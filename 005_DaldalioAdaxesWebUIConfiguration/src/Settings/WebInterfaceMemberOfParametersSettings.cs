using System;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// The web interface member of parameters settings.
	/// </summary>
	internal sealed class WebInterfaceMemberOfParametersSettings : WebInterfaceOperationParametersSettings
	{
		/// <summary>
		/// Element that Load, IsModified and Save read and write; set only through
		/// ConfigurationObject.
		/// </summary>
		private DirectoryObjectMemberOfParametersElement configurationObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceMemberOfParametersSettings"/> class. 
		/// </summary>
		/// <param name="configurationType">Type of the configuration</param>
		public WebInterfaceMemberOfParametersSettings(string configurationType)
			: base(configurationType)
		{
		}

		internal bool Enabled { get; set; }
		internal SearchGroupScopes GroupScope { get; set; }
		internal SearchGroupTypes GroupType { get; set; }
		internal string LdapFilter { get; set; }
		internal MemberFilterSelection FilterSelection { get; set; }

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		/// <value>
		/// The configuration object.
		/// </value>
		public override object ConfigurationObject
		{
			get { return configurationObject; }
			set
			{
				// A value of any other type fails the cast, is stored as null and makes the setter
				// throw.
				configurationObject = value as DirectoryObjectMemberOfParametersElement;
				if (configurationObject == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectMemberOfParametersElement));
					// Reached only if the helper returns without throwing, so a bad value never
					// passes silently.
					throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Direct cast: passing any other type throws InvalidCastException rather than being
		/// skipped.
		/// </summary>
		public override void CopyTo(object copy)
		{
			var typecopy = (WebInterfaceMemberOfParametersSettings)copy;
			typecopy.Enabled = Enabled;
			typecopy.GroupScope = GroupScope;
			typecopy.GroupType = GroupType;
			typecopy.LdapFilter = LdapFilter;
			typecopy.FilterSelection = FilterSelection;
		}

		/// <summary>
		/// Resets to default.
		/// </summary>
		public override void ResetToDefault()
		{
			// Keeps a default element already given to this instance and creates a fresh one only
			// when none is set.
			if (DefaultConfigurationObject == null)
			{
				DefaultConfigurationObject = new DirectoryObjectMemberOfParametersElement();
			}
			base.ResetToDefault();
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is modified; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsModified()
		{
			// Checks base state first, then each own field; the first difference found returns
			// true.
			if (base.IsModified())
			{
				return true;
			}
			// Throws NullReferenceException if no element has been assigned yet.
			if (Enabled != configurationObject.Enabled)
			{
				return true;
			}
			if (GroupScope != configurationObject.GroupScope)
			{
				return true;
			}
			if (GroupType != configurationObject.GroupType)
			{
				return true;
			}
			if (LdapFilter != configurationObject.LdapFilter)
			{
				return true;
			}
			if (FilterSelection != configurationObject.FilterSelection)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		public override void Load()
		{
			// Base values are loaded before this class's own fields.
			base.Load();
			Enabled = configurationObject.Enabled;
			GroupScope = configurationObject.GroupScope;
			GroupType = configurationObject.GroupType;
			LdapFilter = configurationObject.LdapFilter;
			FilterSelection = configurationObject.FilterSelection;
		}

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			// Assigning through the property, not the field, runs the same type check as any other
			// assignment.
			if (configurationObject == null)
			{
				ConfigurationObject = new DirectoryObjectMemberOfParametersElement();
			}

			// Repeats the setter's check on the element created just above.
			if (configurationObject == null)
			{
				ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectMemberOfParametersElement));
				throw new InvalidOperationException();
			}

			base.Save();
			configurationObject.Enabled = Enabled;
			configurationObject.GroupScope = GroupScope;
			configurationObject.GroupType = GroupType;
			configurationObject.LdapFilter = LdapFilter;
			configurationObject.FilterSelection = FilterSelection;
		}
	}
}
