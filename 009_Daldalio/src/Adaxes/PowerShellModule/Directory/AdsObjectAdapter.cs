/*
 * Puts an ADSI object behind the IADs family of interfaces and forwards the property, option,
 * container and property-list calls to one underlying IADs. An adapter is built in one of two
 * ways. It can be built from a path and open flags, in which case the object is opened through the
 * connection the first time AdsObject is read. It can also be built from an existing IADs, in
 * which case the path is read from that object when it is first needed. Copy, move, delete, child
 * lookup and creation, enumeration and path refresh are left to subclasses. Dispose releases the
 * COM object if one is held.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal abstract class AdsObjectAdapter : IADs, IADsDeleteOps, IADsContainer, IEnumerable, IADsPropertyList,
											   IADsObjectOptions, IDisposable
	{
		/// <summary>
		/// Null when the adapter was built from an IADs; Path fills it in from that object's
		/// ADsPath.
		/// </summary>
		private AdsPath path;
		private readonly AdsConnection connection;
		/// <summary>
		/// Null until the first read of AdsObject when the adapter was built from a path; after
		/// that it is shared by every forwarding member.
		/// </summary>
		private IADs adsObject;
		private bool disposed;
		/// <summary>
		/// Passed to OpenAdsObject. It stays 0 for the IADs constructor, which does not need it
		/// because adsObject is already set there.
		/// </summary>
		private readonly int openAdsObjectFlags;

		protected AdsObjectAdapter(AdsPath path, AdsConnection connection, int openAdsObjectFlags)
		{
			this.path = path;
			this.connection = connection;
			this.openAdsObjectFlags = openAdsObjectFlags;
		}

		protected AdsObjectAdapter(IADs adsObject, AdsConnection connection)
		{
			this.adsObject = adsObject;
			this.connection = connection;
		}

		#region Wrapper

		#region IADs

		public string Name
		{
			get { return AdsObject.Name; }
		}

		public string Class
		{
			get { return AdsObject.Class; }
		}

		public string GUID
		{
			get { return AdsObject.GUID; }
		}

		public string ADsPath
		{
			get { return AdsObject.ADsPath; }
		}

		public string Parent
		{
			get { return AdsObject.Parent; }
		}

		public string Schema
		{
			get { return AdsObject.Schema; }
		}

		public void GetInfo()
		{
			AdsObject.GetInfo();
		}

		public virtual void SetInfo()
		{
			AdsObject.SetInfo();
		}

		public object Get(string name)
		{
			return AdsObject.Get(name);
		}

		public void Put(string name, object property)
		{
			AdsObject.Put(name, property);
		}

		public object GetEx(string name)
		{
			return AdsObject.GetEx(name);
		}

		public void PutEx(ADS_PROPERTY_OPERATION_ENUM controlCode, string name, object property)
		{
			AdsObject.PutEx(controlCode, name, property);
		}

		public virtual void GetInfoEx(object props, int reserved)
		{
			AdsObject.GetInfoEx(props, reserved);
		}

		#endregion

		#region IADsObjectOptions

		public object GetOption(ADS_OPTION_ENUM flag)
		{
			// Each interface cast asks the COM object for that interface, and the cast throws
			// InvalidCastException if the object does not implement it.
			return ((IADsObjectOptions) AdsObject).GetOption(flag);
		}

		public void SetOption(ADS_OPTION_ENUM flag, Object value)
		{
			((IADsObjectOptions) AdsObject).SetOption(flag, value);
		}

		#endregion

		#region IADsContainer

		public int Count
		{
			get { return ((IADsContainer) AdsObject).Count; }
		}

		public object Filter
		{
			get { return ((IADsContainer) AdsObject).Filter; }
			set { ((IADsContainer) AdsObject).Filter = value; }
		}

		public object Hints
		{
			get { return ((IADsContainer) AdsObject).Hints; }
			set { ((IADsContainer) AdsObject).Hints = value; }
		}

		public void Delete(string className, string relativeName)
		{
			((IADsContainer) AdsObject).Delete(className, relativeName);
		}

		#endregion

		#region IADsPropertyList

		public virtual int PropertyCount
		{
			get { return ((IADsPropertyList) AdsObject).PropertyCount; }
		}

		public virtual object Next()
		{
			return ((IADsPropertyList) AdsObject).Next();
		}

		public virtual void Skip(int count)
		{
			((IADsPropertyList) AdsObject).Skip(count);
		}

		public virtual void Reset()
		{
			((IADsPropertyList) AdsObject).Reset();
		}

		public virtual object Item(object indx)
		{
			return ((IADsPropertyList) AdsObject).Item(indx);
		}

		public virtual object GetPropertyItem(string propItemName, ADSTYPEENUM typeArg)
		{
			return ((IADsPropertyList) AdsObject).GetPropertyItem(propItemName, typeArg);
		}

		public virtual void PutPropertyItem(object varItem)
		{
			((IADsPropertyList) AdsObject).PutPropertyItem(varItem);
		}

		public virtual void ResetPropertyItem(object varData)
		{
			((IADsPropertyList) AdsObject).ResetPropertyItem(varData);
		}

		public virtual void PurgePropertyList()
		{
			((IADsPropertyList) AdsObject).PurgePropertyList();
		}

		#endregion

		#region IADsDeleteOps

		public abstract object CopyHere(string sourcePath, string newName);

		public abstract object MoveHere(string sourceName, string newName);

		public abstract void DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM flags);

		#endregion

		#region IEnumerable

		#region IEnumerable members

		public abstract IEnumerator GetEnumerator();

		#endregion

		#endregion

		#region IADsContainer

		public abstract object GetObject(string className, string relativeName);

		public abstract object Create(string className, string relativeName);

		#endregion

		#endregion

		/// <summary>
		/// Opens and caches the object the first time it is read; later reads return the same
		/// instance, so every wrapper call goes to one COM object.
		/// </summary>
		public IADs AdsObject
		{
			get
			{
				if (adsObject == null)
				{
					// path.Path is dereferenced here. This branch is reached only when no object
					// has been supplied, which is the path-based constructor case.
					adsObject = Connection.OpenAdsObject(path.Path, openAdsObjectFlags);
				}

				return adsObject;
			}
		}

		public AdsConnection Connection
		{
			get { return connection; }
		}

		public abstract void UpdateAdsPath();

		public abstract PasswordSelfServiceOps GetPasswordSelfServiceOps(string objectPath);

		public abstract IAccountTokenOps GetAccountTokenOps();

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected bool Disposed
		{
			get { return disposed; }
		}

		/// <summary>
		/// Reads the adsObject field directly rather than AdsObject, so this works only once an
		/// object has been supplied or opened.
		/// </summary>
		protected AdsPath Path
		{
			get
			{
				if (path == null)
				{
					path = new AdsPath(adsObject.ADsPath);
				}

				return path;
			}
		}

		/// <summary>
		/// For each property that the source entity carries, it looks up the descriptor for that
		/// property on the source's runtime type. It then lets that property's value processor
		/// apply the change to this adapter through the connection.
		/// </summary>
		public virtual void CopyModifications(ADEntity source)
		{
			var typeDescriptor = TypeDescriptors.ADEntityTypeDescriptor.GetTypeDescriptor(source.GetType());

			foreach (ADProperty property in source.Properties)
			{
				typeDescriptor.GetPropertyDescriptor(property.Name)
					.ValueProcessor.AddModificationToAdsObject(source, this, Connection);
			}
		}

		/// <summary>
		/// Releases the COM object only when disposing is true and an object is held that is a
		/// runtime-callable wrapper. The disposed flag turns repeated calls into no-ops, and a call
		/// with disposing set to false releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing
				    && adsObject != null
				    && Marshal.IsComObject(adsObject))
				{
					Marshal.ReleaseComObject(adsObject);
				}

				disposed = true;
			}
		}
	}
}
