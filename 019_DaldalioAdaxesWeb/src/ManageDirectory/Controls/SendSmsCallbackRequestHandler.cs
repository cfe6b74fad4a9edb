using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Handles callback requests for sending test SMS messages on the specified directory objects.
	/// </summary>
	public class SendSmsCallbackRequestHandler : CallbackRequestHandler
	{
		#region Constants

		/// <summary>
		/// Constant string represents the key for this callback request handler.
		/// </summary>
		public const string Key = "SendSmsHandler";

		/// <summary>
		/// Constant string represents the name of the "send test SMS message" operation for the callback request handler.
		/// </summary>
		public const string SendSmsOperationName = "SendSms";

		/// <summary>
		/// Constant string represents the name of the "ObjectPath" parameter for the operation names that require object PATH.
		/// </summary>
		public const string ObjectPathArgumentName = "ObjectPath";

		/// <summary>
		/// Constant string represents the name of the "SmsText" parameter for the operation names that require an SMS text.
		/// </summary>
		public const string SmsTextArgumentName = "SmsText";

		#endregion // Constants

		#region Private classes

		/// <summary>
		/// Sends a test SMS to the object at the given path; every failure is returned as an error
		/// result rather than thrown.
		/// </summary>
		private class SendSmsExecutor : CallbackRequestOperationExecutor
		{
			#region CallbackRequestOperationExecutor Members

			/// <summary>
			/// Gets a String representing the name of the operation.
			/// </summary>
			/// <value>
			/// A String representing the name of the operation.
			/// </value>
			public override string OperationName
			{
				get { return SendSmsOperationName; }
			}

			/// <summary>
			/// When overridden in a derived class, executes an operation
			/// with the specified <paramref name="arguments"/> and <paramref name="context"/>.
			/// </summary>
			/// <param name="arguments">
			/// The <see cref="T:System.Collections.Generic.IDictionary{string, object}"/>
			/// that holds arguments for the operation.
			/// </param>
			/// <param name="context">
			/// The <see cref="IHttpContext"/> in which the control rendering occurs.
			/// </param>
			/// <returns>
			/// An object that represents the result of operation execution.
			/// </returns>
			/// <exception cref="System.ArgumentNullException">
			/// <para><paramref name="arguments"/> is a <see langword="null"/> reference;</para>
			/// <para>-or-</para>
			/// <para><paramref name="context"/> is a <see langword="null"/> reference.</para>
			/// </exception>
			/// <exception cref="System.ArgumentException">
			/// <para>Any of the required <paramref name="arguments"/>s is <see cref="String.Empty"/> string;</para>
			/// <para>-or-</para>
			/// <para>Any of the required <paramref name="arguments"/>s is of other than expected type (<see cref="Object.GetType()"/>).</para>
			/// </exception>
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
				Justification = "Validated by the base class.")]
			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// Get arguments
				string objectPath = GetArgument<string>(arguments, ObjectPathArgumentName, true);
				string smsText = GetArgument<string>(arguments, SmsTextArgumentName, true);

				// Get target object
				IAdmTop item = AdmObjectFactory.GetObject<IAdmTop>(objectPath, context);

				// Get IAdmSmsOps interface of the target object
				var smsOps = item as IAdmSmsOps;
				if (smsOps != null)
				{
					// The cast can succeed even when the service cannot serve SMS operations, so a
					// ping call confirms support; any failure is treated as the feature being
					// unsupported.
					try
					{
						smsOps.PingIAdmSmsOps();
					}
					catch (Exception)
					{
						smsOps = null;
					}
				}
				if (smsOps == null)
				{
					FeatureNotSupportedException ex = FeatureNotSupportedException.Create(context);
					return CreateErrorResult(Strings.FeatureNotSupported, ex.Message);
				}

				// Validate mobile number of the target object
				try
				{
					// The mobile number is checked separately so the user gets a specific message
					// before any send is attempted.
					smsOps.EnsureMobileNumberSpecified();
				}
				catch (Exception ex)
				{
					return CreateErrorResult(Strings.MobileNumberNotSpecified, ex.Message);
				}

				// Send SMS message
				try
				{
					smsOps.SendSms(smsText, false);
				}
				catch (Exception ex)
				{
					return CreateErrorResult(Strings.ErrorSendSms, ex.Message);
				}

				// A null result means the SMS was sent.
				return null;
			}

			#endregion
		}

		#endregion // Private classes

		#region CallbackRequestHandler Members

		/// <summary>
		/// In a derived class, creates a collection of executors for this handler.
		/// </summary>
		/// <returns>
		/// An instance of the <see cref="ICollection{CallbackRequestOperationExecutor}"/>
		/// that contains executors for this handler.
		/// </returns>
		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			// This handler serves only the SendSms operation.
			return new CallbackRequestOperationExecutor[]
				{
					new SendSmsExecutor()
				};
		}

		#endregion
	}
}
