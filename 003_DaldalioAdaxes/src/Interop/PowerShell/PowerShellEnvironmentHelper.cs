namespace Daldalio.Adaxes.Interop.PowerShell
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections;
	using System.Linq;
	using System.IO;
	using System.Management.Automation;
	using System.Management.Automation.Runspaces;

	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// PowerShell enviroment helper.
	/// </summary>
	internal static class PowerShellEnvironmentHelper
	{
		/// <summary>
		/// Gets list of PowerShell 3.0 modules available at current PowerShell environment.
		/// </summary>
		/// <returns>List of available modules.</returns>
		/// <exception cref="ComExceptionBuilder">Throws when PowerShell version is less than 3.0 or other 
		/// error occured (see inner exception).</exception>
		public static string[] GetModules()
		{
			// Checked before any runspace is created, so older engines get a COM exception instead
			// of a failed script.
			if (!PowerShellHelper.PowerShellv3Supported)
			{
				throw new ComExceptionBuilder(ComHresult.FromWin32(8256), null).CreateException();
			}
			return GetModulesCore();
		}

		private static string[] GetModulesCore()
		{
			string[] modules;
			// Default installed environment
			using (Runspace remote = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault()))
			{
				// The runspace must be open before a pipeline can be created and invoked on it.
				remote.Open();
				using (Pipeline pipeline = remote.CreatePipeline())
				{
					// ListAvailable reports every installed module, not only those already loaded
					// into this runspace.
					pipeline.Commands.AddScript("Get-Module -ListAvailable");

					Collection<PSObject> result = pipeline.Invoke();
					// A null result is treated as a failure, while an empty result yields an empty
					// array.
					if (result == null)
					{
						throw new InvalidOperationException(Strings.ErrorPowerShellGetModules);
					}

					modules = PowerShellEnvironmentHelper.GetModules(result);
				}
				remote.Close();
			}
			return modules;
		}

		private static string[] GetModules(IEnumerable psObjects)
		{
			if (psObjects == null)
			{
				throw new ArgumentNullException("psObjects");
			}

			List<string> modules = new List<string>();
			foreach (PSObject psObject in psObjects)
			{
				// Null entries are skipped, so the returned array can be shorter than the pipeline
				// result.
				if (psObject != null && psObject.ImmediateBaseObject != null)
				{
					PSModuleInfo module = psObject.ImmediateBaseObject as PSModuleInfo;
					modules.Add(module.Name);
				}
			}
			return modules.ToArray();
		}
	}
}
