/*
 * Describes a generic object search as object type lists plus flags for group, user and computer
 * kinds. The Include methods report whether any flag of one kind is set, and IsEmpty reports
 * whether nothing at all was specified.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public class GenericSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		/// <summary>
		/// The setters store arrays as given, so later changes made by the caller show through.
		/// </summary>
		private string[] objectTypes;

		private string[] excludeObjectTypes;

		private bool securityGroups;

		private bool distributionGroups;

		private bool globalGroups;

		private bool localGroups;

		private bool universalGroups;

		private bool enabledUsers;

		private bool disabledUsers;

		private bool enabledComputers;

		private bool disabledComputers;

		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get
			{
				return DirectoryObjectSearchScopeDescriptorType.Generic;
			}
		}

		public string[] ObjectTypes
		{
			get
			{
				return objectTypes;
			}
			set
			{
				objectTypes = value;
			}
		}

		public string[] ExcludeObjectTypes
		{
			get
			{
				return excludeObjectTypes;
			}
			set
			{
				excludeObjectTypes = value;
			}
		}

		public bool SecurityGroups
		{
			get
			{
				return securityGroups;
			}
			set
			{
				securityGroups = value;
			}
		}

		public bool DistributionGroups
		{
			get
			{
				return distributionGroups;
			}
			set
			{
				distributionGroups = value;
			}
		}

		public bool GlobalGroups
		{
			get
			{
				return globalGroups;
			}
			set
			{
				globalGroups = value;
			}
		}

		public bool LocalGroups
		{
			get
			{
				return localGroups;
			}
			set
			{
				localGroups = value;
			}
		}

		public bool UniversalGroups
		{
			get
			{
				return universalGroups;
			}
			set
			{
				universalGroups = value;
			}
		}

		public bool EnabledUsers
		{
			get
			{
				return enabledUsers;
			}
			set
			{
				enabledUsers = value;
			}
		}

		public bool DisabledUsers
		{
			get
			{
				return disabledUsers;
			}
			set
			{
				disabledUsers = value;
			}
		}

		public bool EnabledComputers
		{
			get
			{
				return enabledComputers;
			}
			set
			{
				enabledComputers = value;
			}
		}

		public bool DisabledComputers
		{
			get
			{
				return disabledComputers;
			}
			set
			{
				disabledComputers = value;
			}
		}

		public bool IncludeGroups()
		{
			// Any one group flag is enough; for example, setting only universalGroups still
			// returns true.
			return securityGroups || distributionGroups || globalGroups || localGroups || universalGroups;
		}

		public bool IncludeUsers()
		{
			// Either user flag is enough; the enabled and disabled flags are independent, so both
			// may be set at once.
			return enabledUsers || disabledUsers;
		}

		public bool IncludeComputers()
		{
			// Either computer flag is enough, in the same way as IncludeUsers.
			return enabledComputers || disabledComputers;
		}

		public bool IsEmpty()
		{
			// Only null arrays count as unset: an empty ObjectTypes array, or all flags false with
			// ExcludeObjectTypes set, makes the descriptor non-empty.
			return objectTypes == null
				&& excludeObjectTypes == null
				&& !securityGroups
				&& !distributionGroups
				&& !globalGroups
				&& !localGroups
				&& !universalGroups
				&& !enabledUsers
				&& !disabledUsers
				&& !enabledComputers
				&& !disabledComputers;
		}
	}
}
