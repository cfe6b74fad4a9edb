/*
 * Logger with numbered error, info and warning messages, free-text trace messages, a trace switch,
 * and disposable nested scopes.
 */
using System;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Core.Utils.Logging
{
	public interface ILogger
	{
		bool IsTraceEnabled { get; }
		void Error(int messageId, params object[] parameters);
		void Info(int messageId, params object[] parameters);
		/// <summary>
		/// Trace takes literal text marked as not for localization, unlike the levels that take
		/// message IDs.
		/// </summary>
		void Trace([Localizable(false)] string message, params object[] parameters);
		void Warning(int messageId, params object[] parameters);
		IDisposable BeginNestedScope<T>(T state);
	}
}
