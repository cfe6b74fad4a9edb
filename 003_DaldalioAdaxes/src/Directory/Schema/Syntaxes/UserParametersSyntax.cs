/*
 * Converts the userParameters attribute, whose stored form holds Terminal Services settings,
 * between that stored string and two readable forms. FromAny accepts either the stored form, which
 * it passes through, or editable text made of Name=value; pairs. TryParseTerminalServiceSettings
 * and TryAddProperty turn that text into a UserParamsValue, which is then converted to the stored
 * form. ToStringCore turns a stored value back into the same Name=value; text, escaping ';' by
 * doubling it so the parser can read it again. ToDisplayStringCore instead builds a localized,
 * comma-separated list of labels for people to read.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	internal class UserParametersSyntax : StringBaseSyntax
	{
		public override SyntaxType Type
		{
			get
			{
				return SyntaxType.UserParameters;
			}
		}

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
		}

		/// <summary>
		/// A string already in stored form is returned as it is. A string with no '=', or one that
		/// fails to parse, is also returned unchanged rather than rejected. Byte arrays are decoded
		/// as UTF-8, and any other type throws.
		/// </summary>
		public override object FromAny(object value, LocalizationContext context)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			String vs = value as String;
			if (vs != null)
			{
				if (UserParamsValue.IsUserParametersString(vs))
				{
					return vs;
				}

				UserParamsValue upv;
				// The '=' check is a quick pre-test, because a string without '=' cannot contain
				// any Name=value pair.
				if (vs.IndexOf(nameValueSeparator) < 0 || !TryParseTerminalServiceSettings(vs, context, out upv))
				{
					return value;
				}

				return upv.ToLdapValue();
			}

			byte[] bs = value as byte[];
			if (bs != null)
			{
				return Encoding.UTF8.GetString(bs);
			}

			throw CreateCanNotConvertException(value.GetType(), typeof(byte[]));
		}


		/// <summary>
		/// A string that is not in stored form is returned unchanged. A stored string is decoded
		/// and then written out by the static overload.
		/// </summary>
		protected override string ToStringCore(object value, LocalizationContext context)
		{
			String str = (string) value;
			if (UserParamsValue.IsUserParametersString(str))
			{
				return ToStringCore(UserParamsValue.CreateFromLdapValue(str), context);
			}

			return str;
		}


		/// <summary>
		/// The writer and the parser share these separators, so changing one would stop earlier
		/// text from being read back.
		/// </summary>
		private const char nameValueSeparator = '=';
		private const char propertiesSeparator = ';';

		/// <summary>
		/// Property names used in the text form. The parser matches them case-insensitively, and
		/// ToStringCore writes them with this spelling.
		/// </summary>
		private const String allowLogonName                = "AllowLogon";
		private const String brokenConnectionActionName    = "BrokenConnectionAction";
		private const String connectClientDrivesAtLogonName = "ConnectClientDrivesAtLogon";
		private const String connectClientPrintersAtLogonName = "ConnectClientPrintersAtLogon";
		private const String defaultToMainPrinterName      = "DefaultToMainPrinter";
		private const String enableRemoteControlName       = "EnableRemoteControl";
		private const String homeDirectoryName             = "HomeDirectory";
		private const String homeDriveName                 = "HomeDrive";
		private const String initialProgramName            = "InitialProgram";
		private const String maxConnectionTimeName         = "MaxConnectionTime";
		private const String maxDisconnectionTimeName      = "MaxDisconnectionTime";
		private const String maxIdleTimeName               = "MaxIdleTime";
		private const String profilePathName               = "ProfilePath";
		private const String reconnectionActionName        = "ReconnectionAction";
		private const String workDirectoryName             = "WorkDirectory";

		/// <summary>
		/// Writes every integer setting but only the non-empty string settings, in alphabetical
		/// order of name, each ending with ';'. For example, HomeDrive H: appears as HomeDrive=H:;
		/// between the EnableRemoteControl and InitialProgram entries. With the same culture, this
		/// output parses back through TryParseTerminalServiceSettings.
		/// </summary>
		private static String ToStringCore(UserParamsValue value, LocalizationContext context)
		{
			StringBuilder buff = new StringBuilder();

			AppendProperty(allowLogonName,				value.AllowLogon,				context, buff);
			AppendProperty(brokenConnectionActionName,  value.BrokenConnectionAction,	context, buff);
			AppendProperty(connectClientDrivesAtLogonName, value.ConnectClientDrivesAtLogon, context, buff);
			AppendProperty(connectClientPrintersAtLogonName, value.ConnectClientPrintersAtLogon, context, buff);
			AppendProperty(defaultToMainPrinterName,    value.DefaultToMainPrinter,		context, buff);
			AppendProperty(enableRemoteControlName,		value.EnableRemoteControl,		context, buff);
			if (!string.IsNullOrEmpty(value.HomeDirectory))
			{
				AppendProperty(homeDirectoryName, value.HomeDirectory, buff);
			}
			if (!string.IsNullOrEmpty(value.HomeDrive))
			{
				AppendProperty(homeDriveName, value.HomeDrive, buff);
			}
			if (!string.IsNullOrEmpty(value.InitialProgram))
			{
				AppendProperty(initialProgramName, value.InitialProgram, buff);
			}
			AppendProperty(maxConnectionTimeName,		value.MaxConnectionTime, context, buff);
			AppendProperty(maxDisconnectionTimeName,	value.MaxDisconnectionTime, context, buff);
			AppendProperty(maxIdleTimeName,				value.MaxIdleTime,		context, buff);
			if (!string.IsNullOrEmpty(value.ProfilePath))
			{
				AppendProperty(profilePathName, value.ProfilePath, buff);
			}
			AppendProperty(reconnectionActionName,		value.ReconnectionAction, context, buff);
			if (!string.IsNullOrEmpty(value.WorkDirectory))
			{
				AppendProperty(workDirectoryName, value.WorkDirectory, buff);
			}

			return buff.ToString();
		}

		private static void AppendProperty(String propertyName, int propertyValue, LocalizationContext context, StringBuilder result)
		{
			// Integers are formatted with the context culture, which is also the culture
			// TryAddProperty parses them with, so both sides agree for a given context.
			AppendProperty(propertyName, propertyValue.ToString(context.CultureInfo), result);
		}

		/// <summary>
		/// Each ';' inside the value is doubled, and one final ';' ends the entry. For example,
		/// HomeDirectory with the value a;b becomes HomeDirectory=a;;b;, which the parser reads
		/// back as a;b. An '=' inside a value needs no escaping, because the parser only looks for
		/// '=' while it is reading a name.
		/// </summary>
		private static void AppendProperty(String propertyName, String propertyValue, StringBuilder result)
		{
			result.Append(propertyName);
			result.Append(nameValueSeparator);

			// Escape ; symbol.
			String valueStr = propertyValue;
			for (int i = 0; i < valueStr.Length; i++)
			{
				char c = valueStr[i];
				if (c == propertiesSeparator)
				{
					result.Append(propertiesSeparator);
				}

				result.Append(c);
			}

			result.Append(propertiesSeparator);
		}


		/// <summary>
		/// For a stored value, returns a localized summary of the form Label: value, Label: value;
		/// for anything else, returns the base display text. The order of labels is fixed by the
		/// calls below and differs from the order in the text form.
		/// </summary>
		protected override String ToDisplayStringCore(object value, LocalizationContext context)
		{
			String str = (String) value;
			if (!UserParamsValue.IsUserParametersString(str))
			{
				return base.ToDisplayStringCore(value, context);
			}

			UserParamsValue upv = UserParamsValue.CreateFromLdapValue(str);
			StringBuilder buff = new StringBuilder();

			AppendPropertyDisplayString(InjectableResourceId.ProgramFileName, upv.InitialProgram, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.StartIn, upv.WorkDirectory, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.ConnectClientDrivesAtLogon, upv.ConnectClientDrivesAtLogon == 1, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.ConnectClientPrintersAtLogon, upv.ConnectClientPrintersAtLogon == 1, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.DefaultToMainClientPrinter, upv.DefaultToMainPrinter == 1, context, buff);
			// Session limits are stored in minutes, so a MaxIdleTime of 30 becomes a 30-minute
			// TimeSpan that is passed to FormatHelper.AsDuration.
			AppendPropertyDisplayString(InjectableResourceId.EndDisconnectedSession, TimeSpan.FromMinutes(upv.MaxDisconnectionTime), context, buff);
			AppendPropertyDisplayString(InjectableResourceId.ActiveSessionLimit, TimeSpan.FromMinutes(upv.MaxConnectionTime), context, buff);
			AppendPropertyDisplayString(InjectableResourceId.IdleSessionLimit, TimeSpan.FromMinutes(upv.MaxIdleTime), context, buff);
			AppendPropertyDisplayString(InjectableResourceId.SessionLimitOrNoConnection, BrokenConnectionActionToString(upv.BrokenConnectionAction, context), context, buff);
			AppendPropertyDisplayString(InjectableResourceId.AllowReconnection, ReconnectionActionToDisplayString(upv.ReconnectionAction, context), context, buff);
			AppendPropertyDisplayString(InjectableResourceId.EnableRemoveControl, EnableRemoteControlToDisplayString(upv.EnableRemoteControl, context), context, buff);
			AppendPropertyDisplayString(InjectableResourceId.ProfilePath, upv.ProfilePath, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.HomeFolder, upv.HomeDirectory, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.HomeFolderDrive, upv.HomeDrive, context, buff);
			AppendPropertyDisplayString(InjectableResourceId.AllowLogon, upv.AllowLogon == 1, context, buff);

			return buff.ToString();
		}

		private static void AppendPropertyDisplayString(InjectableResourceId nameId, bool value, LocalizationContext context, StringBuilder result)
		{
			// Only 1 counts as yes; 0, 2 or any other value is shown as no.
			AppendPropertyDisplayString(nameId, value ? context.GetString(InjectableResourceId.Yes) : context.GetString(InjectableResourceId.No), context, result);
		}

		private static void AppendPropertyDisplayString(InjectableResourceId nameId, TimeSpan value, LocalizationContext context, StringBuilder result)
		{
			String valueStr;
			// Zero minutes is shown as the never text instead of a zero duration.
			if (value == TimeSpan.Zero)
			{
				valueStr = context.GetString(InjectableResourceId.Never);
			}
			else
			{
				valueStr = FormatHelper.AsDuration(value, context);
			}

			AppendPropertyDisplayString(nameId, valueStr, context, result);
		}

		private static void AppendPropertyDisplayString(InjectableResourceId nameId, String value, LocalizationContext context, StringBuilder result)
		{
			// Skipping an empty value also skips its separator, so no trailing ', ' is left
			// behind.
			if(string.IsNullOrEmpty(value))
			{
				return;
			}

			// A comma goes before every entry except the first, which is detected by the builder
			// already containing text.
			if(result.Length != 0)
			{
				result.Append(", ");
			}

			result.Append(context.GetString(nameId) + ": " + value);
		}
		
		/// <summary>
		/// This and the next two helpers map known codes to localized text. Any other code falls
		/// back to the number written in the context culture, so unexpected values still appear.
		/// </summary>
		private static String BrokenConnectionActionToString(int value, LocalizationContext context)
		{
			switch (value)
			{
			case 0: // Disconnect
				return context.GetString(InjectableResourceId.DisconnectFromSession);
			case 1: // End
				return context.GetString(InjectableResourceId.EndSession);
			default:
				return value.ToString(context.CultureInfo);
			}
		}

		private static String ReconnectionActionToDisplayString(int value, LocalizationContext context)
		{
			switch (value)
			{
			case 0: // From any client
				return context.GetString(InjectableResourceId.FromAnyClient);
			case 1: // From originating client only
				return context.GetString(InjectableResourceId.FromOrigClientOnly);
			default:
				return value.ToString(context.CultureInfo);
			}
		}

		private static String EnableRemoteControlToDisplayString(int value, LocalizationContext context)
		{
			switch (value)
			{
			case 0: // Do not allow remote control
				return context.GetString(InjectableResourceId.No);
			case 1: // Allow remote control with user's permission
				return context.GetString(InjectableResourceId.InteractPermNeeded);
			case 2: // Allow remote control without user's permission
				return context.GetString(InjectableResourceId.InteractNoPermNeeded);
			case 3: // Allow view with user's permission
				return context.GetString(InjectableResourceId.ViewPermNeeded);
			case 4: // Allow view without user's permission
				return context.GetString(InjectableResourceId.ViewNoPermNeeded);
			default:
				return value.ToString(context.CultureInfo);
			}
		}
		
		
		/// <summary>
		/// The parser's two states: reading a name up to '=', or reading a value up to an unescaped
		/// ';'.
		/// </summary>
		private enum ParseTerminalServiceSettingsState
		{
			ReadPropertyName,
			ReadPropertyValue
		}

		/// <summary>
		/// Reads the text once, one character at a time. For example,
		/// AllowLogon=1;HomeDirectory=a;;b;MaxIdleTime=30 gives AllowLogon 1, HomeDirectory a;b and
		/// MaxIdleTime 30; the last value needs no closing ';'. If a name appears twice, the later
		/// value overwrites the earlier one. Any unknown or empty name, or a non-numeric integer,
		/// makes the whole parse fail. Text after the final ';' that never reaches an '=' is not
		/// added.
		/// </summary>
		private static bool TryParseTerminalServiceSettings(String str, LocalizationContext context, out UserParamsValue result)
		{	
			// The result is assigned before any return, as the out parameter requires. Settings
			// that do not appear in the text keep whatever values a new UserParamsValue has.
			result = new UserParamsValue();
			ParseTerminalServiceSettingsState currentState = ParseTerminalServiceSettingsState.ReadPropertyName;

			String propertyName = null;
			String propertyValue = null;
			StringBuilder buff = new StringBuilder();
			for (int index = 0; index < str.Length; index++)
			{
				char currentChar = str[index];

				switch (currentState)
				{
					case ParseTerminalServiceSettingsState.ReadPropertyName:
						// In the name state ';' has no special meaning, so a stray ';' before '='
						// becomes part of the name and then makes the name lookup fail.
						if (currentChar == nameValueSeparator)
						{
							propertyName = buff.ToString();
							buff.Remove(0, buff.Length);
							currentState = ParseTerminalServiceSettingsState.ReadPropertyValue;
						}
						else
						{
							buff.Append(currentChar);
						}
						break;
					case ParseTerminalServiceSettingsState.ReadPropertyValue:
						if (currentChar == propertiesSeparator)
						{
							// A doubled ';' stands for one literal ';'. The index is moved past
							// the second ';' so it is not read as a terminator.
							if (index < str.Length - 1 && str[index + 1] == propertiesSeparator)
							{
								buff.Append(currentChar);
								index++;
							}
							else
							{
								propertyValue = buff.ToString();
								buff.Remove(0, buff.Length);

								// One bad property rejects the whole string, so FromAny keeps the
								// original text instead of a partial result.
								if (!TryAddProperty(propertyName, propertyValue, context, result))
								{
									return false;
								}

								propertyName = null;
								propertyValue = null;
								currentState = ParseTerminalServiceSettingsState.ReadPropertyName;
							}
						}
						else
						{
							buff.Append(currentChar);
						}
						break;
					default:
						break;
				}
			}

			// If the text ends while a value is being read, the pending value is flushed here,
			// which is why the final ';' is optional.
			if (propertyName != null)
			{
				propertyValue = buff.ToString();
			}

			if (propertyName != null && !TryAddProperty(propertyName, propertyValue, context, result))
			{
				return false;
			}

			return true;
		}

		private static bool TryAddProperty(String propertyName, String propertyValue, LocalizationContext context, UserParamsValue result)
		{
			// Catches input such as =5; where '=' comes first and leaves an empty name.
			if (string.IsNullOrEmpty(propertyName))
			{
				return false;
			}

			// int.Parse throws on empty, non-numeric or out-of-range text, and the catch turns
			// that into a false result.
			try
			{
				// Names match case-insensitively, so allowlogon=1 is accepted. String settings are
				// stored as given, with no trimming.
				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, allowLogonName))
				{
					result.AllowLogon = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, brokenConnectionActionName))
				{
					result.BrokenConnectionAction = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, connectClientDrivesAtLogonName))
				{
					result.ConnectClientDrivesAtLogon = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, connectClientPrintersAtLogonName))
				{
					result.ConnectClientPrintersAtLogon = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, defaultToMainPrinterName))
				{
					result.DefaultToMainPrinter = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, enableRemoteControlName))
				{
					result.EnableRemoteControl = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, homeDirectoryName))
				{
					result.HomeDirectory = propertyValue;
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, homeDriveName))
				{
					result.HomeDrive = propertyValue;
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, initialProgramName))
				{
					result.InitialProgram = propertyValue;
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, maxConnectionTimeName))
				{
					result.MaxConnectionTime = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, maxDisconnectionTimeName))
				{
					result.MaxDisconnectionTime = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, maxIdleTimeName))
				{
					result.MaxIdleTime = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, profilePathName))
				{
					result.ProfilePath = propertyValue;
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, reconnectionActionName))
				{
					result.ReconnectionAction = int.Parse(propertyValue, context.CultureInfo);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, workDirectoryName))
				{
					result.WorkDirectory = propertyValue;
				}
				else
				{
					// An unknown name makes the parse fail instead of being ignored.
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
	}
}
