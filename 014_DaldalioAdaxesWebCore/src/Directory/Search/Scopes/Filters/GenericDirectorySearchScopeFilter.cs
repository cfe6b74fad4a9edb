/*
 * Options for a generic search scope: explicit object types plus flags for group kinds and for
 * enabled or disabled users and computers. The Include methods report whether any flag in a
 * category is set. IsEmpty reports that nothing at all was selected.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public class GenericDirectorySearchScopeFilter : DirectorySearchScopeFilter
	{
		public const string TypeName = "Generic";

		/// <summary>
		/// Gets or sets the object types.
		/// </summary>
		/// <value>The object types.</value>
		/// <remarks>
		/// If the value is not null, this property should not contain nulls or empty strings.
		/// </remarks>
		public string[] ObjectTypes
		{
			get
			{
				return this.objectTypes;
			}
			set
			{
				this.objectTypes = value;
			}
		}

		public bool SecurityGroups
		{
			get
			{
				return this.securityGroups;
			}
			set
			{
				this.securityGroups = value;
			}
		}

		public bool DistributionGroups
		{
			get
			{
				return this.distributionGroups;
			}
			set
			{
				this.distributionGroups = value;
			}
		}

		public bool GlobalGroups
		{
			get
			{
				return this.globalGroups;
			}
			set
			{
				this.globalGroups = value;
			}
		}

		public bool LocalGroups
		{
			get
			{
				return this.localGroups;
			}
			set
			{
				this.localGroups = value;
			}
		}

		public bool UniversalGroups
		{
			get
			{
				return this.universalGroups;
			}
			set
			{
				this.universalGroups = value;
			}
		}

		public bool EnabledUsers
		{
			get
			{
				return this.enabledUsers;
			}
			set
			{
				this.enabledUsers = value;
			}
		}

		public bool DisabledUsers
		{
			get
			{
				return this.disabledUsers;
			}
			set
			{
				this.disabledUsers = value;
			}
		}

		public bool EnabledComputers
		{
			get
			{
				return this.enabledComputers;
			}
			set
			{
				this.enabledComputers = value;
			}
		}

		public bool DisabledComputers
		{
			get
			{
				return this.disabledComputers;
			}
			set
			{
				this.disabledComputers = value;
			}
		}

		/// <summary>
		/// True when any group flag is set. Each flag is checked on its own, so security and global
		/// can both be on together.
		/// </summary>
		public bool IncludeGroups()
		{
			return this.securityGroups || this.distributionGroups || this.globalGroups || this.localGroups ||
				this.universalGroups;
		}

		public bool IncludeUsers()
		{
			return this.enabledUsers || this.disabledUsers;
		}

		public bool IncludeComputers()
		{
			return this.enabledComputers || this.disabledComputers;
		}

		/// <summary>
		/// IsEmpty requires ObjectTypes to be null. A non-null empty array counts as a selection,
		/// so IsEmpty returns false for it even with every flag off.
		/// </summary>
		public bool IsEmpty()
		{
			return
				this.objectTypes == null &&
				!this.securityGroups && !this.distributionGroups && !this.globalGroups && !this.localGroups && !this.universalGroups &&
				!this.enabledUsers && !this.disabledUsers &&
				!this.enabledComputers && !this.disabledComputers;
		}

		#region Fields

		/// <summary>
		/// Null means no explicit object types were set, which IsEmpty depends on.
		/// </summary>
		private string[] objectTypes;
		private bool securityGroups;
		private bool distributionGroups;
		private bool globalGroups;
		private bool localGroups;
		private bool universalGroups;
		private bool enabledUsers;
		private bool disabledUsers;
		private bool enabledComputers;
		private bool disabledComputers;

		#endregion
	}
}
