namespace Daldalio.Adaxes.Adsi
{
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using Interop;
	using Microsoft.Win32;
	using Utils;
	using LogMessageOptions = Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions;

	/// <summary>
	/// This class represents the Adaxes: moniker. Binding to such a moniker creates
	/// the object specified by the display name.
	/// </summary>
	[ComVisible(true)]
	[Guid("F92A72F6-8A1C-4CC6-8871-6159188EDEA5")]
	[ProgId("Adaxes")]
	public class AdmProvider : IParseDisplayName
	{
		public AdmProvider()
		{
			ProviderInitializer.Initialize();
		}

		#region IParseDisplayName
		[PreserveSig]
		[CLSCompliant(false)]
		public void ParseDisplayName(System.Runtime.InteropServices.ComTypes.IBindCtx bindContext, string displayName, out uint cchEaten,
			out System.Runtime.InteropServices.ComTypes.IMoniker monikerObject)
		{
			if (displayName == null)
			{
				throw new ArgumentNullException(nameof(displayName));
			}

			monikerObject = null;
			cchEaten = 0;

			try
			{

				// The display name is consumed whole; the created object is wrapped in a pointer
				// moniker so binding the moniker hands back that same live object.
				int result = SafeNativeMethods.CreatePointerMoniker(AdmActivator.CreateInstance(displayName), out monikerObject);
				if (result != 0)
				{
					throw new ComExceptionBuilder(result).CreateException();
				}
				// Reported only after the moniker was created; on any failure both out values stay
				// at null and zero.
				cchEaten = (uint)displayName.Length;
			}
			catch (Exception ex)
			{
				// Every failure is logged and then rethrown unchanged, so the COM caller still
				// receives the original error.
				Logger.Log(0x0063, new LogMessageOptions { Exception = ex });
				throw;
			}
		}
		#endregion


		#region Registration
		/// <summary>
		/// This method registers the Adaxes: moniker when the dll is registered using COM registration tools.
		/// </summary>
		/// <param name="type">Type to be registered in COM Classed section of the Registry.</param>
		[ComRegisterFunction]
		[SecurityPermission(SecurityAction.Assert,
			Flags = SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.Execution)]
		private static void DllRegisterServer(Type type)
		{
			//	Register the pointer moniker handler

			string keyName = "Adaxes" + @"\CLSID";
			// CreateSubKey opens the key when it already exists, so registering twice just
			// overwrites the default value.
			using (RegistryKey monikerKey = Registry.ClassesRoot.CreateSubKey(keyName))
			{
				monikerKey.SetValue(null, ComRegistrationHelper.GetGuidOf(type));
			}

			ComRegistrationHelper.RegisterTypeLibrary(type);
		}

		/// <summary>
		/// This method removes the Adaxes: moniker registration when the dll is unregistered using COM registration tools.
		/// </summary>
		/// <param name="type">Type to be removed from the COM Classed section of the Registry.</param>
		[ComUnregisterFunction]
		[SecurityPermission(SecurityAction.Assert,
			Flags = SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.Execution)]
		private static void DllUnregisterServer(Type type)
		{
			try
			{
				// Removes the whole moniker key tree, including the CLSID subkey written at
				// registration.
				Registry.ClassesRoot.DeleteSubKeyTree("Adaxes");
			}
			catch (ArgumentException)
			{
				// Revert to otherwise successful unregistration if the key doesn't exist.
			}
			catch (UnauthorizedAccessException)
			{
				// Revert to otherwise successful unregistration if the function didn't have enough rights to delete the registry key.
			}
		}
		#endregion
	}
}
