namespace Daldalio.Adaxes.Backend
{
	using System;
	using Daldalio.Remoting;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Resources;	

	/// <summary>
	/// Provides methods for resolving path to well-known container.
	/// </summary>
	public class WellKnownContainerResolver : MarshalByRefObjectBase, IWellKnownContainerResolver, IWellKnownContainerResolver2
	{
		#region IWellKnownContainerResolver Members

		/// <summary>
		/// Determines whether the specified container name is well-known container.
		/// </summary>
		/// <param name="containerName">Name of the container.</param>
		public bool IsWellKnown(string containerName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(containerName, "containerName");

			// The name is looked up as a registered alias, so matching is ordinal and
			// case-sensitive.
			return WellKnownContainerManager.GetWellKnownContainer(containerName) != null;
		}

		/// <summary>
		/// Resolves well-known container alias to it's ADsPath.
		/// </summary>
		/// <param name="containerName">Name of well-known container.</param>
		/// <returns>Container ADsPath.</returns>
		public string Resolve(string containerName)
		{			
			// Resolution is delegated to BackendInfo, and the path is returned as a string for
			// remote callers.
			return BackendInfo.GetContainerPath(containerName).ToString();
		}

		public Guid GetGuid(string containerName)
		{			
			return WellKnownContainerManager.GetWellKnownContainer(containerName).ObjectGuid;
		}

		#endregion

		#region IWellKnownContainerResolver2 Members

		/// <summary>
		/// This method has no effect. A successful call only shows that the remote object
		/// implements IWellKnownContainerResolver2.
		/// </summary>
		public void PingIWellKnownContainerResolver2()
		{
		    
		}

		#endregion

		/// <summary>
		/// In .NET Remoting, a null lease means the object never expires while the host runs.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
