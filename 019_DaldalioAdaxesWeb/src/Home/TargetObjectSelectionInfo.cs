using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Determines the target object selection.
	/// </summary>
	public sealed class TargetObjectSelectionInfo
	{
		#region Private fields

		private TargetObjectSelectionType selectionType;
		private AdsPath selectSpecificObjectPath;
		private bool allowMultipleSelection;
		private AdsPath baseContainerPath;
		private string[] allowedObjectTypes;
		private string ldapFilter;
		private bool autoStartSearch;
		
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="TargetObjectSelectionInfo"/> class.
		/// </summary>
		/// <param name="allowMultipleSelection">Whether the user is allowed
		/// to select several objects.</param>
		/// <param name="baseContainerPath">The base container path or
		/// <see langword="null"/> if the base container should be the whole directory.</param>
		/// <param name="allowedObjectTypes">The names of the object types that can be selected
		/// or <see langword="null"/> if the object type is is not predefined.</param>
		/// <param name="ldapFilter">The predefined filter or
		/// <see langword="null"/> if the filter is not predefined.</param>
		public TargetObjectSelectionInfo(bool allowMultipleSelection,
			AdsPath baseContainerPath,
			string[] allowedObjectTypes,
			string ldapFilter)
			: this(allowMultipleSelection,
				baseContainerPath,
				allowedObjectTypes,
				ldapFilter,
				true)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="TargetObjectSelectionInfo"/> class.
		/// </summary>
		/// <param name="allowMultipleSelection">Whether the user is allowed
		/// to select several objects.</param>
		/// <param name="baseContainerPath">The base container path or
		/// <see langword="null"/> if the base container should be the whole directory.</param>
		/// <param name="allowedObjectTypes">The names of the object types that can be selected
		/// or <see langword="null"/> if the object type is is not predefined.</param>
		/// <param name="ldapFilter">The predefined filter or
		/// <see langword="null"/> if the filter is not predefined.</param>
		/// <param name="autoStartSearch">Whether to execute the search with the specified settings automatically.</param>
		public TargetObjectSelectionInfo(bool allowMultipleSelection,
			AdsPath baseContainerPath,
			string[] allowedObjectTypes,
			string ldapFilter,
			bool autoStartSearch)
		{
			// This constructor always creates a user-driven selection; the factory methods cover
			// the other types.
			this.selectionType = TargetObjectSelectionType.AllowUserSelectObject;

			this.allowMultipleSelection = allowMultipleSelection;
			this.baseContainerPath = baseContainerPath;
			this.allowedObjectTypes = allowedObjectTypes;
			this.ldapFilter = ldapFilter;

			this.autoStartSearch = autoStartSearch;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="TargetObjectSelectionInfo"/> class.
		/// </summary>
		/// <param name="configElement">The config element.</param>
		/// <param name="context">The HTTP context wrapper object.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="configElement"/> == <see langword="null"/></para>
		/// <para>-or-</para>
		/// <para><paramref name="context"/> == <see langword="null"/></para>
		/// </exception>
		/// <exception cref="AdsiException">
		/// <para>An AD error occured while performing the operation.</para>
		/// </exception>
		/// <exception cref="ComException">
		/// <para>A COM component failed to create an instance of some class.</para>
		/// </exception>
		public TargetObjectSelectionInfo(TargetObjectSelectionInfoElement configElement, IHttpContext context)
		{
			if (configElement == null)
				throw new ArgumentNullException("configElement");
			if (context == null)
				throw new ArgumentNullException("context");

			this.selectionType = configElement.SelectionType;
			switch (this.selectionType)
			{
				case TargetObjectSelectionType.AllowUserSelectObject:
					this.allowMultipleSelection = configElement.AllowMultipleSelection;

					// Null or empty means the whole directory is the base container.
					if (!string.IsNullOrEmpty(configElement.BaseContainerDN))
					{
						this.baseContainerPath =
							HomeActionsHelper.ResolveDN(configElement.BaseContainerDN, context);
					}

					// An empty type list leaves allowedObjectTypes null, meaning the types are not
					// predefined.
					if (configElement.AllowedObjectTypes.Count > 0)
					{
						this.allowedObjectTypes = new string[configElement.AllowedObjectTypes.Count];
						// Copied into a private array so later changes to the config collection do
						// not affect this instance.
						configElement.AllowedObjectTypes.CopyTo(this.allowedObjectTypes, 0);
					}

					if (!string.IsNullOrEmpty(configElement.LdapFilter))
					{
						// Value references inside the configured filter are resolved once here, in
						// the context of the current request.
						this.ldapFilter = HomeActionsHelper.ResolveValueReferences(
							configElement.LdapFilter, context);
					}

					this.autoStartSearch = configElement.AutoStartSearch;
					break;

				case TargetObjectSelectionType.SelectSpecificObject:
					// Resolved once at construction; the other selection fields keep their
					// defaults for this type.
					this.selectSpecificObjectPath = 
						HomeActionsHelper.ResolveDN(configElement.SelectSpecificObjectDN, context);
					break;

				case TargetObjectSelectionType.SelectSelf:
					// Nothing to resolve; the target is the current user.
					break;

				default:
					// Any selection type not handled above is rejected rather than left
					// half-initialised.
					throw new ArgumentOutOfRangeException("configElement");
			}
		}

		/// <summary>
		/// Used only by the factory methods, which set the selection type themselves.
		/// </summary>
		private TargetObjectSelectionInfo()
		{
		}
		#endregion

		#region Public members

		/// <summary>
		/// Gets the <see cref="TargetObjectSelectionType"/>
		/// that determines the target object selection type.
		/// </summary>
		/// <value>A <see cref="TargetObjectSelectionType"/> value.</value>
		public TargetObjectSelectionType SelectionType
		{
			get { return this.selectionType; }
		}

		/// <summary>
		/// Gets the path to the directory object the action will be applied to
		/// if <see cref="SelectionType"/> is <see cref="TargetObjectSelectionType.SelectSpecificObject"/>.
		/// </summary>
		/// <value>An <see cref="AdsPath"/> instance if <see cref="SelectionType"/>
		/// is <see cref="TargetObjectSelectionType.SelectSpecificObject"/>;
		/// otherwise <see langword="null"/>.</value>
		public AdsPath SelectSpecificObjectPath
		{
			get { return this.selectSpecificObjectPath; }
		}

		/// <summary>
		/// Gets whether the user can select several objects.
		/// </summary>
		/// <value><see langword="true"/> if the user can select several objects;
		/// <para><see langword="false"/> if only one object can be selected.</para></value>
		/// <remarks>The property makes no sense and its value is undefined
		/// if the <see cref="SelectionType"/> property
		/// is <see cref="TargetObjectSelectionType.SelectSpecificObject"/> or
		/// <see cref="TargetObjectSelectionType.SelectSelf"/>.</remarks>
		public bool AllowMultipleSelection
		{
			get { return this.allowMultipleSelection; }
		}

		/// <summary>
		/// Gets the path to the directory subtree the target object can belong to.
		/// </summary>
		/// <value>An <see cref="AdsPath"/> instance or <see langword="null"/>
		/// if the whole directory is used as the base container.</value>
		public AdsPath BaseContainerPath
		{
			get { return this.baseContainerPath; }
		}

		/// <summary>
		/// Gets the names of the object types to which the action can be applied.
		/// </summary>
		/// <value>An array of <see cref="string"/>s or <see langword="null"/>
		/// if the object types are not predefined.</value>
		/// <seealso cref="DirectoryObjectTypes"/>
		public string[] AllowedObjectTypes
		{
			// Returns a copy so callers cannot change the stored types.
			get { return ((this.allowedObjectTypes != null) ? (string[])this.allowedObjectTypes.Clone(): null); }
		}

		/// <summary>
		/// Gets the LDAP filter which describes the allowed target objects.
		/// </summary>
		/// <value>A <see cref="string"/> value or <see langword="null"/>
		/// if the LDAP filter is not predefined.</value>
		public string LdapFilter
		{
			get { return this.ldapFilter; }
		}

		/// <summary>
		/// Gets whether to execute the search with the specified settings automatically.
		/// </summary>
		/// <value><see langword="true"/> if the search is started automatically; otherwise, <see langword="false"/>.</value>
		public bool AutoStartSearch
		{
			get { return this.autoStartSearch; }
		}

		internal bool IsObjectAutoSelected
		{
			get
			{
				// True when the user does not pick the target; actions use it to decide whether
				// the home page link needs a confirmation.
				return this.selectionType == TargetObjectSelectionType.SelectSelf
					|| this.selectionType == TargetObjectSelectionType.SelectSpecificObject; 
			}
		}

		/// <summary>
		/// ANDs the object-type filter with the predefined LDAP filter. Returns null when neither
		/// is set, the single condition unchanged when only one is set, and "(&amp;" + types +
		/// filter + ")" when both are set.
		/// </summary>
		public string BuildSearchFilter()
		{
			List<string> conditions = new List<string>();

			// The property clones on each access, so every read here allocates a new array.
			if (this.AllowedObjectTypes != null && this.AllowedObjectTypes.Length > 0)
				conditions.Add(FilterBuilder.CreateObjectTypesFilter(this.AllowedObjectTypes));

			// Appended as configured, so LdapFilter must already be a parenthesised filter for the
			// AND to be valid.
			if (!string.IsNullOrEmpty(this.LdapFilter))
				conditions.Add(this.LdapFilter);

			if (conditions.Count == 0)
				return null;

			if (conditions.Count == 1)
				return conditions[0];

			StringBuilder sb = new StringBuilder();
			sb.Append("(&");
			foreach (string s in conditions)
				sb.Append(s);
			sb.Append(")");
			return sb.ToString();
		}

		public static TargetObjectSelectionInfo CreateSelectSelfInfo()
		{
			TargetObjectSelectionInfo info = new TargetObjectSelectionInfo();
			info.selectionType = TargetObjectSelectionType.SelectSelf;
			return info;
		}

		/// <summary>
		/// Only a non-null path is accepted, since the target is resolved from it.
		/// </summary>
		public static TargetObjectSelectionInfo CreateSelectSpecificObjectSelectionType(AdsPath objectPath)
		{
			if (objectPath == null)
				throw new ArgumentNullException("objectPath");

			TargetObjectSelectionInfo info = new TargetObjectSelectionInfo();
			info.selectionType = TargetObjectSelectionType.SelectSpecificObject;
			info.selectSpecificObjectPath = objectPath;
			return info;
		}
		#endregion
	}
}
