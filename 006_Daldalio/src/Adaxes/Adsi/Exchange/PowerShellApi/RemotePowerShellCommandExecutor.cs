using System;

using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using System.Management.Automation.Remoting;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	//Base-class of PowerShell's remote-session command executors.
	internal abstract class RemotePowerShellCommandExecutor
		: ExchangePowerShellCommandExecutor
	{
		//Runspace connection timeout for remote PowerShell sessions (connecting to either on-premise or online Exchange organization).
		//180000 == the 3 min default value as stated in this blog post by the MS PowerShell support team:
		//http://blogs.technet.com/b/heyscriptingguy/archive/2012/11/14/weekend-scripter-how-to-fix-open-runspace-timeout-in-powershell.aspx
		protected const int RunspaceOpenTimeoutMs = 180000;

		private SecureString password;

		protected RemotePowerShellCommandExecutor(NetworkCredential credential, ITracer tracer)
			: base(credential, tracer)
		{
			// With no credential, Password stays null and the session is opened without explicit
			// credentials.
			if (credential != null)
			{
				password = new SecureString();
				foreach (char c in credential.Password)
				{
					password.AppendChar(c);
				}
			}
		}

		/// <summary>
		/// The command runs at most twice. Only a broken pool state or a remoting transport error
		/// leads to a retry on a fresh pool. Any other error, or a failure on the retry, is traced
		/// and rethrown.
		/// </summary>
		public override void Execute(PowerShell.IPowerShellCommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");

			var traceRecord = new TraceRecord(command);

			try
			{
				//Reusing a runspace from a pool instead of instantiating a new one each time we execute a command
				//(because executing a command essentially just opens a PowerShell session/runspace that takes some time,
				//and it wasn't previously closed automatically - that's now fixed in this Adaxes update).
				//
				//The logic of reusing runspaces is copied from RemoteExchangeSessionBase.cs in the "Exchange Admin UI Console App" samples.
				//
				//From http://msdn.microsoft.com/en-us/library/system.management.automation.runspaces.runspacefactory.createrunspacepool.aspx:
				//"If you have a custom host implementation, for example, when you are creating a Windows Powershell console, you can use this method to precreate runspaces
				//so that end user does not experience any delays if they launch multiple child shells.
				//Runspaces are valuable assets and if all the runspaces are used by the shell, you should not precreate any runspace."
				using (var executor = CreateRunspacePoolWrapper())
				{
					try
					{
						executor.Execute(command);
						traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
						return;
					}
					//If we had an error related to the Exchange runspace connection,
					//get rid of the pool and try again with a new one. Many issues are fixed this way.
					catch (InvalidRunspacePoolStateException) { }
					catch (PSRemotingTransportException) { }
				}

				// The broken pool has to be dropped before a new wrapper is made, otherwise the
				// retry could get the same failed pool again.
				ClearCurrentRunspacePool();

				using (var executor = CreateRunspacePoolWrapper())
				{
					executor.Execute(command);
					traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
				}
			}
			catch (Exception ex)
			{
				traceRecord.SetResult(
					String.Format(global::System.Globalization.CultureInfo.InvariantCulture,
						AdsiStrings.ExchangePSTraceErrorTemplate, ex));

				throw;
			}
			finally
			{
				// One trace record is written for each call, whether it succeeded, was retried or
				// failed.
				Tracer.WriteRecord(traceRecord);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing && password != null)
			{
				password.Dispose();
				password = null;
			}
		}

		protected SecureString Password
		{
			get
			{
				return password;
			}
		}
	}
}
