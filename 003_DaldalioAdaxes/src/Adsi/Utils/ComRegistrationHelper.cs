using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi.Utils
{
    /// <summary>
    /// Provides the helper methods to register COM types.
    /// </summary>
    internal static class ComRegistrationHelper
    {
        /// <summary>
        /// The name of the Adaxes namespace.
        /// </summary>
        public const string AdaxesNamespace = "AdaxesNamespace";

        /// <summary>
        /// The Adaxes provider registry path.
        /// </summary>
        public const string AdaxesProviderRegistryPath = @"SOFTWARE\Microsoft\ADs\Providers\Adaxes";

        /// <summary>
        /// The registry path to Adaxes information.
        /// </summary>
        public const string AdaxesRegistryPath = "Adaxes";

        /// <summary>
        /// The registry path to Adaxes namespace information.
        /// </summary>
        public const string AdaxesNamespaceRegistryPath = "AdaxesNamespace";

        /// <summary>
        /// The CLSID property name.
        /// </summary>
        public const string ClsId = "CLSID";

        /// <summary>
        /// The suffix to read the CLSID values.
        /// </summary>
        public const string ClsIdSuffix = @"\" + ClsId;

        /// <summary>
        /// The TypeLib registry path.
        /// </summary>
        public const string TypeLibRegistryPath = "TypeLib";

        /// <summary>
        /// The TypeLib extension.
        /// </summary>
        public const string TypeLibExtension = ".tlb";

        /// <summary>
        /// Gets the GUID defined by a <see cref="GuidAttribute"/> on a <paramref name="provider"/>.
        /// </summary>
        /// <param name="provider">The provider which has the <see cref="GuidAttribute"/>.</param>
        /// <returns>The GUID defined by the <see cref="GuidAttribute"/>.</returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <see langword="null"/> (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="provider"/> does not have the <see cref="GuidAttribute"/>.
        /// </exception>
        public static string GetGuidOf(ICustomAttributeProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            // Only attributes declared directly on the provider count, since inherit is false. If
            // several are found, the first one wins.
            var attributes = provider.GetCustomAttributes(typeof(GuidAttribute), false);
            if (attributes.Length == 0)
                throw new ArgumentException(Strings.ErrorGuidAttributeNotFound);

            var guidAttribute = attributes[0] as GuidAttribute;
            var guid = new Guid(guidAttribute!.Value);
            // Braced, upper-case form, for example "{0A1B2C3D-...}". Registry key names are built
            // from this exact text, so any other format would create separate keys.
            return guid.ToString("B").ToUpper(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates a registry entry for the <paramref name="type"/> of a type library.
        /// </summary>
        /// <param name="type">The type which CLSID registry entry is to be created.</param>
        public static void RegisterTypeLibrary(Type type)
        {
            var clsId = GetGuidOf(type);

            // Opens HKCR\CLSID for writing, or creates it. Both this and the per-class key need
            // write access to HKEY_CLASSES_ROOT, which normally means an elevated process.
            using (var clsIdKey = Registry.ClassesRoot.OpenSubKey(ClsId, true) ?? Registry.ClassesRoot.CreateSubKey(ClsId))
            using (var typeKey = clsIdKey.OpenSubKey(clsId, true) ?? clsIdKey.CreateSubKey(clsId))
            using (var typeLibKey = typeKey.CreateSubKey(TypeLibRegistryPath))
            {
                // The default value of the TypeLib subkey is the GUID of the executing assembly,
                // not of the type. Every type registered from this assembly therefore points at
                // the same type library.
                var libraryGuid = GetGuidOf(Assembly.GetExecutingAssembly());
                typeLibKey.SetValue(null, libraryGuid);
            }
        }
    }
}
