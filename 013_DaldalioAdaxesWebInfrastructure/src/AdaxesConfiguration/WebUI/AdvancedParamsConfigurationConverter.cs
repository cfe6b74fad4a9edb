using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
	/// <summary>
	/// Converts <see cref="AdvancedParameters "/> 
	/// </summary>
	[ServiceRegistration(typeof(IConfigurationConverter))]
	[ServiceRegistration(typeof(IRestApiConfigurationConverter))]
	[ServiceRegistration(typeof(IAdvancedParamsSettingsConverter))]
	public class AdvancedParamsConfigurationConverter : ConfigurationConverter, IRestApiConfigurationConverter
		, IAdvancedParamsSettingsConverter
	{
		#region .ctor

		/// <summary>
		/// Creates new instance of the <see cref="AdvancedParamsConfigurationConverter"/> class.
		/// </summary>
		/// <param name="context">Instance of context for the converter.</param>
		public AdvancedParamsConfigurationConverter(ConfigurationConverterContext context)
			: base(context) { }
		#endregion
		#region IAdvancedParamsSettingsConverter Members
		/// <summary>
		/// Converts adm advanced parameters to the <see cref="AdvancedParameters "/> instance
		/// </summary>
		/// <param name="admSettings"><see cref="IAdmWebUIAdvancedParameters "/>.</param>
		/// <returns>Instance of converted <see cref="AdvancedParameters "/>.</returns>
		public AdvancedParameters ConvertParametersFromAdmConfiguration(IAdmWebUIAdvancedParameters admSettings)
		{
			ExceptionHelper.ThrowIfNull(admSettings, nameof(admSettings));

			// The private overload never returns null, so the fallback to an empty array only
			// guards against that changing; the result is never null.
			return new AdvancedParameters(ConvertFromAdmConfiguration(admSettings) ?? Array.Empty<AdvancedParameter>());
		}
		#endregion
		#region IRestApiConfigurationConverter Members

		/// <summary>
		/// Converts adm rest api configuration to the certain settings.
		/// </summary>
		/// <param name="source">Adm rest api configuration.</param>
		/// <param name="target">Instance of the certain settings to convert to.</param>
		public void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source, WebUITypeConfigurationParameters target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			((WebUIConfigurationParameters)target).AdvancedParameters = ConvertFromAdmConfiguration(source.AdvancedParameters);
		}
		#endregion

		#region IConfigurationConverter Members

		/// <summary>
		/// Converts adm configuration to the <see cref="AdvancedParameters"/> instance.
		/// </summary>
		/// <param name="source">Adm configuration.</param>
		/// <param name="target">Instance of the <see cref="WebUIConfigurationParameters"/> to convert to.</param>
		public override void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			target.AdvancedParameters = ConvertFromAdmConfiguration(source.AdvancedParameters);
		}
		/// <summary>
		/// Converts settings to the adm configuration.
		/// </summary>
		/// <param name="source">Instance of the <see cref="WebUIConfigurationParameters"/> to convert.</param>
		/// <param name="target">Adm configuration.</param>
		public override void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			WriteAdvancedParameters(target, source);
		}

		#endregion

		/// <summary>
		/// Reads a fixed list of known parameter names in this order; a name the service does not
		/// return is skipped, so the result may hold fewer than nine entries, down to none.
		/// </summary>
		private static AdvancedParameter[] ConvertFromAdmConfiguration(IAdmWebUIAdvancedParameters admAdvParams)
		{
			ExceptionHelper.ThrowIfNull(admAdvParams, nameof(admAdvParams));

			var advParams = new List<AdvancedParameter>();
			// To expose another advanced parameter, add its name here; names not listed are never
			// read from the service.
			AddAdvancedParameter(admAdvParams, "Security.AllowedForRedirectionHosts", advParams);
			AddAdvancedParameter(admAdvParams, "Security.AuthTicketLifeTime", advParams);
			AddAdvancedParameter(admAdvParams, "Security.SignInSessionLifeTime", advParams);
			AddAdvancedParameter(admAdvParams, "Common.DisplayNameProperties", advParams);
			AddAdvancedParameter(admAdvParams, "Security.EncryptSensitiveDataEnabled", advParams);
			AddAdvancedParameter(admAdvParams, "Security.IFrameEmbeddingAllowed", advParams);
			AddAdvancedParameter(admAdvParams, "Security.RequestSigningEnabled", advParams);
			AddAdvancedParameter(admAdvParams, "Common.UseMyPropertiesPageAsDefault", advParams);
			AddAdvancedParameter(admAdvParams, "Security.IsLegacyAuthEndpointEnabled", advParams);

			return advParams.ToArray();
		}

		private static void AddAdvancedParameter(IAdmWebUIAdvancedParameters admAdvParams, string paramName, List<AdvancedParameter> advParams)
		{
			var param = admAdvParams.GetParameter(paramName);

			if(param is null)
			{
				return;
			}

			// Values is cast to object[]; a value of any other array type makes this cast throw.
			var advParam = new AdvancedParameter(param.Name, (object[])param.Values);

			advParams.Add(advParam);

		}

		/// <summary>
		/// Writes only the parameters present in the web model, leaving all other stored parameters
		/// as they were. A null list writes nothing.
		/// </summary>
		private static void WriteAdvancedParameters(IAdmWebUIConfiguration admConfiguration,
			WebUIConfigurationParameters parameters)
		{
			var advParams = parameters.AdvancedParameters;
			if(advParams is null)
			{
				return;
			}

			var admAdvParams = admConfiguration.AdvancedParameters;
			foreach(var advParam in advParams)
			{
				// Null entries and entries without a name are skipped instead of failing the whole
				// write.
				if(advParam is null || string.IsNullOrEmpty(advParam.Name))
				{
					continue;
				}

				// Only parameters the service already knows can be written; an unknown name throws
				// NotSupportedException, and parameters set before it in the loop stay set on the
				// local object.
				var admParam = admAdvParams.GetParameter(advParam.Name);
				if (admParam is null)
				{
					throw new NotSupportedException();
				}
				admParam.Values = advParam.Values;
				// SetParameter on the local copy is not enough on its own; the collection is
				// assigned back to the configuration after the loop so the changes reach it.
				admAdvParams.SetParameter(admParam);
			}
			admConfiguration.AdvancedParameters = admAdvParams;
		}
	}
}
