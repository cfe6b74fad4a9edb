using System;
using ADSI = Daldalio.Adaxes.Interop.Adsi;
using CacheSDK = Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements <see cref="IPropertyAliasResolver"/> returning an property name as is if which is
	/// available in the property cache.
	/// </summary>
	class PropertyListAliasResolver : SchemaBasedPropertyAliasResolver
	{
		private PropertyListAliasResolver(IAdmObject targetObject, IDirectorySchema schema, ADSI.Management.IAdmAttributeAlias[] aliases) :
			base(GetObjectClassName(targetObject), schema, aliases)
		{
			this.targetObjectPropertyList = (CacheSDK.IADsPropertyList)targetObject;
		}

		protected override string Resolve(string propertyNameOrAlias)
		{
			try
			{
				// A name already present in the object's property cache is taken as a property
				// name and is not treated as an alias.
				if (AdmPropertyList.IsEntryInCache(this.targetObjectPropertyList, propertyNameOrAlias))
					return propertyNameOrAlias;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			return base.Resolve(propertyNameOrAlias);
		}

		public static PropertyListAliasResolver Create(IAdmObject admObject)
		{
			// Uses the object's non-pipelined form, the service schema and the cached alias list.
			return new PropertyListAliasResolver(admObject.AsNonPipelined(), ServiceDirectorySchemaProvider.Schema, AttributeAliasCache.Instance.GetAttributeAliases());
		}

		private static string GetObjectClassName(IAdmObject targetObject)
		{
			try
			{
				return targetObject.Class;
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// A class name of null makes the base resolver handle the name without
				// class-specific aliases.
				if (ex.ErrorCode == unchecked((int)0x80005006))
				{
					// In this case, the attribute should not be considered as a alias,
					// but as a name of a property which user wants to retrieve.
					// And "not found" correct error should be given to the user.
					return null;
				}
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					// "Object cannot be opened" error.
					// The module exited without releasing all resources and, after being unloaded,
					// Module Watcher had repeated the attempt to unload it from the Objects Management Service.
					// As a result Module Watcher forced module's SCS objects closing and Daldalio.Adsi.dll
					// remoting channels were closed, so the attempt to obtain an attribute alias fails with the
					// specified error.
					//
					// Previously we handled this situation in Daldalio.Adsi.dll and restored closed channels,
					// but this was implemented not correctly, so later we decided just to ignore this case
					// and return null, because Module Watcher closed connections because of the module,
					// so the module was not able to do anything anyway. Moreover it has been closed.
					return null;
				}
				// Any other COM error is rethrown.
				throw;
			}
		}

		private readonly CacheSDK.IADsPropertyList targetObjectPropertyList;
	}
}
