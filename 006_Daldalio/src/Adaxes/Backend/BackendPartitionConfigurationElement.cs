/*
 * Reads one backend partition's DN from .NET configuration and derives paths from it: the DN plus
 * the backend server gives the partition's ADSI path, and RootRdn appended beneath that gives the
 * root container path. Both paths are cached on first read, so RootRdn must be set first.
 */
#region References

using System.Configuration;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;

#endregion

namespace Daldalio.Adaxes.Backend
{
	public class BackendPartitionConfigurationElement : ConfigurationElement 
	{
		#region Properties

		//--------------------------------------------------

		[ConfigurationProperty("partitionDN")]
		public string PartitionDN 
		{
			get { return ((string)(base["partitionDN"])); }
			set { base["partitionDN"] = value; }
		}

		//--------------------------------------------------

		private AdsPath partitionPath;

		public AdsPath PartitionPath
		{
			get
			{
				if (partitionPath == null)
				{
					// The server is read only on first access, and later changes to PartitionDN
					// are not picked up.
					partitionPath = new AdsPath(BackendInfo.Instance.Server, PartitionDN);
				}

				return partitionPath;
			}
		}
		//--------------------------------------------------

		private AdsPath rootContainerPath;

		public AdsPath RootContainerPath
		{
			get
			{
				if (rootContainerPath == null)
				{
					rootContainerPath = PartitionPath.CreateChildPath(RootRdn);
				}

				return rootContainerPath;
			}
		}

		//--------------------------------------------------

		private string rootRdn;

		/// <summary>
		/// This property has no ConfigurationProperty attribute, so it is set in code rather than
		/// loaded from the configuration file.
		/// </summary>
		public string RootRdn
		{
			get { return rootRdn; }
			set { rootRdn = value; }
		}
		//--------------------------------------------------
		#endregion

		#region Public methods

		public DN BuildRootContainerDN()
		{
			// A new DN is built on each call, so unlike the cached paths it reflects the current
			// PartitionDN and RootRdn.
			DN result = new DN(this.PartitionDN);

			result.AddLeaf(this.RootRdn);

			return result;
		}
		//--------------------------------------------------
		#endregion

	}
}
