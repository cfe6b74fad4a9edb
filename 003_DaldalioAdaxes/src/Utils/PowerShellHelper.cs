/*
 * Static helpers for hosting PowerShell. Registry probes under HKLM decide whether PowerShell is
 * installed and whether its engine lists 3.0 as a compatible version, and
 * MinimumRequiredVersionInstalled combines both probes. Other members recognize serialized
 * PSObject results only by their "Deserialized."-prefixed type names and detect parameter-binding
 * and approval-pending errors. They also quote strings for single-quoted script literals and turn
 * a NetworkCredential into a PSCredential. No mutable state is shared, and each probe reads the
 * registry anew on every call.
 */
namespace Daldalio.Adaxes.Utils
{
	using Microsoft.Win32;
	using System;
	using System.Diagnostics;
	using System.Management.Automation;
	using System.Management.Automation.Runspaces;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Text;

	static class PowerShellHelper
	{
		private const string powerShellRegSubKey = @"SOFTWARE\Microsoft\PowerShell";
		private const string powerShellV3EngineRegSubKey = @"SOFTWARE\Microsoft\PowerShell\3\PowerShellEngine";
		private const string minimumRequiredVersion = "3.0";
		/// <summary>
		/// HRESULT matched against COMException.ErrorCode in IsApprovalRequiredException; unchecked
		/// lets a value with the high bit set fit in an int.
		/// </summary>
		private const int approvalPendingErrorCode = unchecked((int)0x8000000A);

		public static bool PowerShellInstalled
		{
			get
			{
				// Subkeys 1 and 3 are probed in that order, and the first one whose Install value
				// is the integer 1 makes the result true.
				string[] versions = new[] { @"\1", @"\3" };

				foreach (var ver in versions)
				{
					using (RegistryKey classesRoot = Registry.LocalMachine)
					{
						using (RegistryKey regKey = classesRoot.OpenSubKey(powerShellRegSubKey + ver))
						{
							if (regKey == null) continue;

							var install = regKey.GetValue("Install");

							// A missing key or value, or an Install value that is not an int (the
							// cast throws InvalidCastException), moves on to the next subkey;
							// false means neither subkey qualified.
							if (install == null) continue;

							try
							{
								if ((int)install == 1) //1 - PowerShell is installed
								{
									Debug.WriteLine("Powershell is installed");
									return true;
								}
							}
							catch (InvalidCastException)
							{
								continue;
							}
						}
					}
				}
				return false;
			}
		}

		public static bool PowerShellv3Supported
		{
			get
			{
				using (RegistryKey classesRoot = Registry.LocalMachine)
				{
					using (RegistryKey regKey = classesRoot.OpenSubKey(powerShellV3EngineRegSubKey))
					{
						if (regKey == null)
						{
							return false;
						}

						// PSCompatibleVersion holds a comma-separated list tested entry by entry
						// with a substring match, so "1.0, 2.0, 3.0" yields the entry " 3.0",
						// which contains "3.0" and returns true.
						string[] psCompatibleVersions = ((string)regKey.GetValue("PSCompatibleVersion")).Split(',');

						foreach (string version in psCompatibleVersions)
						{
							if (version.Contains(minimumRequiredVersion)) //comparing 2.X.X with 2.X
							{
								Debug.WriteLine("Powershell v3 compatible");
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		public static string MinimumRequiredVersion
		{
			get { return minimumRequiredVersion; }
		}

		public static bool MinimumRequiredVersionInstalled
		{
			get
			{
				// Both probes must pass, and short-circuiting skips the engine key when no install
				// flag was found.
				return PowerShellInstalled && PowerShellv3Supported;
			}
		}

		public static bool IsOfType(PSObject obj, Type type)
		{
			// Passes Type.ToString() as the name, whereas the IsInstanceOfType(Type) extension
			// passes Type.FullName.
			return IsOfType(obj, type.ToString());
		}

		/// <summary>
		/// Determines if the given PSObject result matches the given type name.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="typeName"></param>
		/// <returns>true if the result is the same type</returns>
		public static bool IsOfType(PSObject obj, string typeName)
		{
			if (obj == null) return false;

			// Only the deserialized form counts: for "System.String" a match needs a TypeNames
			// entry equal to "Deserialized.System.String", ignoring case, and a live object
			// listing plain "System.String" returns false.
			string deserializedType = "Deserialized." + typeName;

			foreach (string type in obj.TypeNames)
			{
				if (StringComparer.CurrentCultureIgnoreCase.Equals(type, deserializedType))
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsInstanceOfType(this PSObject psObject, string typeName)
		{
			return IsOfType(psObject, typeName);
		}

		public static bool IsInstanceOfType(this PSObject psObject, Type type)
		{
			string typeName = type.FullName;
			return IsOfType(psObject, typeName);
		}

		public static string EncodeString(string str)
		{
			if (str == null)
			{
				return null;
			}
			// A string without a single quote is returned as the same instance. Otherwise each
			// quote is doubled, the escaping used inside PowerShell single-quoted literals, so
			// it's becomes it''s.
			if (str.IndexOf('\'') < 0)
			{
				return str;
			}
			StringBuilder builder = new StringBuilder(str.Length + 1);
			foreach (char ch in str)
			{
				if (ch == '\'')
				{
					builder.Append('\'');
					builder.Append('\'');
				}
				else
				{
					builder.Append(ch);
				}
			}
			return builder.ToString();
		}

		public static PSCredential ToPSCredential(NetworkCredential credential)
		{
			string userName = NetworkCredentialHelper.ExtractUserName(credential);
			// The password is copied character by character into a new SecureString, and the user
			// name comes from NetworkCredentialHelper.ExtractUserName.
			SecureString password = new SecureString();
			foreach (char ch in credential.Password)
			{
				password.AppendChar(ch);
			}
			return new PSCredential(userName, password);
		}

		public static bool IsInvalidParameterException(this PSObject serializedException, string parameterName)
		{
			if (serializedException == null || serializedException.TypeNames.Count == 0)
				return false;

			string typeParameterBindingException = "System.Management.Automation.ParameterBindingException";
			// Matches only a serialized ParameterBindingException (see IsOfType), then compares
			// its ParameterName property with parameterName ignoring case; a missing property
			// gives false.
			if (!IsOfType(serializedException, typeParameterBindingException))
				return false;
			PSPropertyInfo parameterNameProperty = serializedException.Properties["ParameterName"];
			if (parameterNameProperty == null)
				return false;
			return StringComparer.CurrentCultureIgnoreCase.Equals(parameterNameProperty.Value, parameterName);
		}

		public static bool IsApprovalRequiredException(Exception exception)
		{
			if (exception == null)
				return false;
			// this exception can appear in a case of call COM method from PowerShell script
			// in this case PowerShell infrastructure wraps exception to MethodInvocationException
			COMException comException = exception as COMException;
			// Accepts a COMException thrown directly or wrapped one level deep as the
			// InnerException of a MethodInvocationException; any other shape, including deeper
			// nesting, returns false.
			if (comException == null)
			{
				var methodInvocationException = exception as MethodInvocationException;
				if (methodInvocationException != null && methodInvocationException.InnerException != null)
				{
					comException = methodInvocationException.InnerException as COMException;
				}
				if (comException == null)
					return false;
			}
			return comException.ErrorCode == approvalPendingErrorCode;
		}

		public static Version GetPowerShellVersion()
		{
			using (RegistryKey classesRoot = Registry.LocalMachine)
			{
				using (RegistryKey regKey = classesRoot.OpenSubKey(powerShellV3EngineRegSubKey))
				{
					// A missing engine key or PowerShellVersion value yields new Version(), that
					// is 0.0. A present value is parsed by the Version constructor, which throws
					// on text it cannot parse.
					if (regKey == null)
						return new Version();

					string psVersion = (string)regKey.GetValue("PowerShellVersion");
					if (psVersion == null)
						return new Version();
					return new Version(psVersion);
				}
			}
		}

		private static string GetCurrentComputerName()
		{
			try
			{
				// COMException derives from ExternalException, so such failures fall back to
				// Environment.MachineName.
				return AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
			}
			catch (ExternalException)
			{
				return Environment.MachineName;
			}
		}
	}
}
