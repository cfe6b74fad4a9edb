using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NLog;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Utils
{
	using Logger = NLog.Logger;
	/// <summary>
	/// Defines generic methods for logging.
	/// </summary>
	internal static class TraceHelper
	{
		/// <summary>
		/// Trace functions entering w/o arguments.
		/// </summary>
		/// <param name="logger">The NLog logger.</param>
		/// <param name="methodName">The entering method name.</param>
		public static void LogMethodIsEntered(Logger logger, string methodName)
		{
			LogMethodIsEntered(logger, methodName, null);
		}

		/// <summary>
		/// Trace functions entering.
		/// </summary>
		/// <param name="logger">The NLog logger.</param>
		/// <param name="methodName">The entering method name.</param>
		/// <param name="arg1Name">The 1st argument name.</param>
		/// <param name="arg1Value">The 1st argument value.</param>
		public static void LogMethodIsEntered(Logger logger, string methodName, string arg1Name, object arg1Value)
		{
			var arguments = new Dictionary<string, object>(1)
			{
				{arg1Name, arg1Value}
			};

			LogMethodIsEntered(logger, methodName, arguments);
		}

		/// <summary>
		/// Trace functions entering
		/// </summary>
		/// <param name="logger">The NLog logger</param>
		/// <param name="methodName">The entering method name</param>
		/// <param name="arg1Name">The 1st argument name</param>
		/// <param name="arg1Value">The 1st argument value</param>
		/// <param name="arg2Name">The 2nd argument name</param>
		/// <param name="arg2Value">The 2nd argument value</param>
		public static void LogMethodIsEntered(Logger logger, string methodName,
			string arg1Name, object arg1Value, string arg2Name, object arg2Value)
		{
			// Capacity 1 is only a hint; the dictionary grows to hold both entries. Equal or null
			// names throw on Add.
			var arguments = new Dictionary<string, object>(1)
			{
				{arg1Name, arg1Value},
				{arg2Name, arg2Value}
			};

			LogMethodIsEntered(logger, methodName, arguments);
		}

		/// <summary>
		/// Trace functions entering
		/// </summary>
		/// <param name="logger">The NLog logger</param>
		/// <param name="methodName">The entering method name</param>
		/// <param name="arguments">The method arguments</param>
		public static void LogMethodIsEntered(Logger logger, string methodName,
			IDictionary<string, object> arguments)
		{
			// With no arguments the shorter template is used, so the call never reaches the
			// trailing-comma trim below.
			if (arguments == null || arguments.Count == 0)
			{
				string entering = string.Format(CultureInfo.CurrentCulture,
					DebugStrings.EnterMethodTemplate, methodName);

				logger.Debug(entering);
				return;
			}


			StringBuilder sb = new StringBuilder();
			foreach (var argument in arguments)
			{
				sb.Append(argument.Key);
				sb.Append("=");

				if (argument.Value == null)
				{
					sb.Append("null");
				}
				else
				{
					// Values are written with their own ToString, not with the culture passed to
					// Format.
					sb.Append(argument.Value);
				}

				sb.Append(",");
			}

			string enteringWithParams = string.Format(CultureInfo.CurrentCulture,
				DebugStrings.EnterMethodWithParamTemplate, methodName, sb.ToString(0, sb.Length - 1));
			logger.Debug(enteringWithParams);
		}

		public static void LogMethodIsFailed(Logger logger, string methodName,
			Exception exception)
		{
			string message = string.Format(CultureInfo.CurrentCulture,
				DebugStrings.FailMethodTemplate,
				methodName, exception);

			// The exception is formatted into the text first, so its contents are handled by
			// EnsureAccuracy and not taken as format placeholders.
			message = FormattedMessageUtils.EnsureAccuracy(message);

			logger.Debug(message);
		}

		public static void LogMethodIsLeft(Logger logger, string methodName)
		{
			// Here the template and method name go to NLog separately, so formatting happens only
			// when Debug is enabled.
			logger.Debug(CultureInfo.CurrentCulture,
				DebugStrings.LeaveMethodTemplate, methodName);
		}
	}
}
