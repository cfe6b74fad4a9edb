using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
	/// <summary>
	/// Represents an Adaxes configuration object.
	/// </summary>
	public abstract class AdaxesConfigurationObject<TAdaptee> : DirectoryObject<TAdaptee>, IAdaxesConfigurationObject
		where TAdaptee : class
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdaxesConfigurationObject{TAdaptee}"/> class.
		/// </summary>
		/// <param name="adaptee">An <see cref="IAdmTop"/> object to adapt.</param>
		/// <param name="context">
		/// An <see cref="AdmTopAdapterContext"/> object that represents providing services
		/// from the object provider and object creator.
		/// </param>
		protected AdaxesConfigurationObject(IAdmTop adaptee, AdmTopAdapterContext context)
			: base(adaptee, context)
		{
		}

		/// <summary>
		/// Commits pending property changes on Adaxes configuration object.
		/// </summary>
		public void SetInfo()
		{
			// Enter, exit and failure are all traced so each commit can be followed in the log.
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmTop.SetInfo");
			try
			{
				AdapteeAsTop.SetInfo();
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmTop.SetInfo");
			}
			catch (Exception e)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmTop.SetInfo", e);
				// Any failure, not only COM ones, is converted to the library's normalized
				// exception before rethrowing.
				throw Context.AdsiConvert.NormalizeException(e);
			}
		}

		/// <summary>
		/// Get serialized JSON representation of an Adaxes configuration object
		/// </summary>
		/// <param name="parametersJson"><see cref="StandardJsonSerializer"/> parameters serialized as json</param>
		/// <returns>Serialized Adaxes configuration object JSON representation</returns>
		/// <exception cref="DirectoryComException">When undefined error occurred</exception>
		protected string ToJson(string parametersJson)
		{
			// The runtime type name is used, so log entries show the concrete configuration object
			// class.
			var methodName = $"{this.GetType().FullName}.ToJson";
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);
			try
			{
				var configObject = GetAdapteeAs<IAdmConfigObjectJson>();
				var json = configObject.ToJson(parametersJson);

				Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
				return json;
			}
			catch (Exception e)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, e);
				throw Context.AdsiConvert.NormalizeException(e);
			}
		}

		/// <summary>
		/// Set Adaxes configuration object INTERNAL ADSI JSON representation
		/// </summary>
		/// <param name="parametersJson"><see cref="StandardJsonSerializer"/> parameters serialized as json</param>
		/// <param name="dataJson">Adaxes configuration object INTERNAL ADSI JSON representation</param>
		/// <exception cref="DirectoryComException">When undefined error occurred</exception>
		protected Task<OperationResult> FromJsonAsync(string parametersJson, string dataJson)
		{
			var methodName = $"{this.GetType().FullName}.FromJson";

			// The JSON interface is obtained before the task is started, so a failure here is
			// thrown to the caller directly rather than inside the task.
			var configObject = GetAdapteeAs<IAdmConfigObjectJson>();
			return ExecuteTaskSafe(
				() =>
				{
					try
					{
						// We use IAdmConfigObjectJson::FromJson method, which implementation AdmProv.dll is
						// available since Adaxes 2026.2.
						// When the client uses a legacy Adaxes version, the ADSI provider generates
						// a COM exception.
						// We throw a user-friendly exception indicating the version incompatibility instead.
						configObject.FromJson(parametersJson, dataJson);
					}
					catch (DirectoryComException e) when (e.ErrorCode == unchecked((int)0x80004005)
						&& e.InnerException is InvalidOperationException)
					{
						// This generic error is only translated to a not-supported message when
						// the service version is below the one that implements FromJson; on newer
						// services the original error is rethrown.
						if (Context.Service.Version < AdaxesVersions.Adaxes20262)
						{
							// additional info to the exception
							throw ServiceNotSupportFeatureException.CreateFor(Context.Service.DnsHostName);
						}

						throw;
					}
					catch (ServiceJsonException)
					{
						// AdmProv does not implement FromJson; the operation is not supported for the given version.
						throw ServiceNotSupportFeatureException.CreateFor(Context.Service.DnsHostName);
					}
				}, methodName);
		}
	}
}
