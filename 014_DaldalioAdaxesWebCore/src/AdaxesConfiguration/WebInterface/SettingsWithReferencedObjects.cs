/*
 * Bundles a settings object of reference type T with a dictionary of referenced-object info keyed
 * by DirectoryObjectKey. Neither value is checked for null, and the dictionary is stored as given.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public class SettingsWithReferencedObjects<T>
		where T : class
	{
		public T Settings { get; }
		public IDictionary<DirectoryObjectKey, ReferencedObjectInfoDto> ReferencedObjects { get; }

		public SettingsWithReferencedObjects(T settings, IDictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
		{
			Settings = settings;
			ReferencedObjects = referencedObjects;
		}
	}
}
