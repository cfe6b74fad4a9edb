using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Service
{
	/// <summary>
	/// Represents a base class for all settings stores.
	/// </summary>
	/// <typeparam name="T">Type of the serialized data.</typeparam>
	internal abstract class SettingsStoreBase<T> : ISettingsStore<T>
	{
		/// <summary>
		/// Gets the settings.
		/// </summary>
		public abstract T Get();

		/// <summary>
		/// Stores the settings.
		/// </summary>
		public abstract void Set(T value);

		protected SettingsStoreBase(ClientContext clientContext)
		{
			this.clientContext = clientContext;
		}

		/// <summary>
		/// Every bind made through this store uses its client context and is not pipelined.
		/// </summary>
		protected IAdmObject BindToObject(AdsPath path)
		{
			return AdmObjectBinder.BindToObject(adsPath: path, clientContext: clientContext);
		}

		/// <summary>
		/// The alias is resolved to a container path first, then bound with the same client
		/// context.
		/// </summary>
		protected IAdmObject BindToObject(string alias)
		{
			var path = Daldalio.Adaxes.Backend.BackendInfo.GetContainerPath(alias);
			return BindToObject(path);
		}

		private readonly ClientContext clientContext;
	}
}
