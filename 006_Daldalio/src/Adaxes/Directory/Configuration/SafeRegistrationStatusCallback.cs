/*
 * Wraps a client's domain registration status callback so that exceptions thrown by the client are
 * not passed on to the registration work. Such an exception is logged and the callback is dropped,
 * so later notifications are skipped.
 */
using System;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Directory.Configuration
{
	internal class SafeRegistrationStatusCallback : IAdmManagedDomainRegistrationStatusCallback
	{
		private IAdmManagedDomainRegistrationStatusCallback realCallback = null;

		public IAdmManagedDomainRegistrationStatusCallback Callback
		{
			set
			{
				// Only one client may be attached at a time: assigning a non-null callback while
				// one is set throws, while assigning null detaches it.
				if ((value != null) && (realCallback != null))
				{
					throw new InvalidOperationException();
				}

				realCallback = value;
			}
		}


		public void OnProgress(string msgArg)
		{
			// Copied to a local so a concurrent detach cannot null the reference between the check
			// and the call.
			var callback = realCallback;
			if (callback != null)
			{
				try
				{
					OnProgressPrivate(callback, msgArg);
				}
				catch (Daldalio.Remoting.RemotingException ex)
				{
					Logger.Log(MessageType.Error, ex);
					// After a failure the callback is dropped, so later progress and stop
					// notifications go nowhere.
					realCallback = null;
				}
			}
		}

		public void OnStop(int resultArg, string errorMessageArg)
		{
			var callback = realCallback;
			if (callback != null)
			{
				try
				{
					OnStopPrivate(callback, resultArg, errorMessageArg);
				}
				catch (Daldalio.Remoting.RemotingException ex)
				{
					Logger.Log(MessageType.Error, ex);
					realCallback = null;
				}
			}
		}

		public void OnException(Exception e)
		{
			if (e == null) throw new ArgumentNullException("e");

			// A Win32Exception passes its ErrorCode as the result; any other exception reports
			// E_FAIL with its message.
			System.ComponentModel.Win32Exception winEx = e as System.ComponentModel.Win32Exception;
			if (winEx != null)
			{
				OnStop(winEx.ErrorCode, winEx.Message);
			}
			else
			{
				OnStop(Interop.ComHresult.E_FAIL, e.Message);
			}
		}


		private static void OnProgressPrivate(IAdmManagedDomainRegistrationStatusCallback callback, string message)
		{
			try
			{
				callback.OnProgress(message);
			}
			catch (Exception ex)
			{
				// Every client exception is rewrapped as this RemotingException, which is the only
				// type the public methods catch.
				throw new Daldalio.Remoting.RemotingException(
					ConfigurationStrings.FailedCallingClientCallback, ex);
			}
		}

		private static void OnStopPrivate(IAdmManagedDomainRegistrationStatusCallback callback, int result, string errorMessage)
		{
			try
			{
				callback.OnStop(result, errorMessage);
			}
			catch (Exception ex)
			{
				throw new Daldalio.Remoting.RemotingException(
					ConfigurationStrings.FailedCallingClientCallback, ex);
			}
		}
	}      
}
