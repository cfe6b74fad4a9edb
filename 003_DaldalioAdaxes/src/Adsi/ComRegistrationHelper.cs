/*
 * Reads GUIDs from GuidAttribute markings and writes registry data under HKEY_CLASSES_ROOT\CLSID.
 * That data links a COM class to the type library of the executing assembly.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi
{
	internal static class ComRegistrationHelper
	{
		public static string GetGuidOf(ICustomAttributeProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");

			// Only GuidAttribute declared directly on the provider is searched, not inherited
			// ones, and the first one found is used.
			object[] attributes = provider.GetCustomAttributes(typeof(GuidAttribute), false);
			if (attributes.Length == 0)
				throw new ArgumentException(Strings.ErrorGuidAttributeNotFound);

			GuidAttribute guidAttribute = attributes[0] as GuidAttribute;

			Guid classID = new Guid(guidAttribute.Value);
			// The "B" format wraps the GUID in braces and is then upper-cased, giving the form
			// used for CLSID key names.
			return classID.ToString("B").ToUpper(CultureInfo.InvariantCulture);
		}

		public static void RegisterTypeLibrary(Type type)
		{
			string classGuid = GetGuidOf(type);

			// The class's key CLSID\{guid} must already exist. It is opened writable so that a
			// TypeLib subkey can be created or opened beneath it.
			using (RegistryKey clsIdKey = Registry.ClassesRoot.OpenSubKey(ClsId))
			using (RegistryKey typeKey = clsIdKey.OpenSubKey(classGuid, true))
			using (RegistryKey typeLibKey = typeKey.CreateSubKey(TypeLibRegistryPath))
			{
				string typeLibGuid = GetGuidOf(Assembly.GetExecutingAssembly());
				// The default value of the TypeLib key is set to the executing assembly's GUID, in
				// the same braced upper-case form.
				typeLibKey.SetValue(null, typeLibGuid);
			}
		}

		public const string AdaxesNamespace = "AdaxesNamespace";
		public const string AdaxesProviderRegistryPath = @"SOFTWARE\Microsoft\ADs\Providers\Adaxes";
		public const string AdaxesRegistryPath = "Adaxes";
		public const string AdaxesNamespaceRegistryPath = "AdaxesNamespace";
		public const string ClsId = "CLSID";
		public const string ClsIdSuffix = "\\" + ClsId;
		public const string TypeLibRegistryPath = "TypeLib";
		public const string TypeLibExtension = ".tlb";
	}
}
