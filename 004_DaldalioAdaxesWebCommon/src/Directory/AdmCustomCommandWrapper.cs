using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Web.Common.Parameters;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Wrapper for <see cref="IAdmCustomCommand"/>.
	/// </summary>
	public class AdmCustomCommandWrapper : AdmTopWrapper, IAdmCustomCommandWrapper
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmCustomCommandWrapper"/> class.
		/// </summary>
		/// <param name="admTop">
		/// The <see cref="IAdmTop"/> instance that the
		/// <see cref="AdmCustomCommandWrapper"/> instance represents. Must not be
		/// <see langword="null"/>.
		/// </param>
		/// <param name="context">
		/// The <see cref="AdmTopWrapperContext"/> instance that contains
		/// the services necessary for proper wrapper functioning. Must not be
		/// <see langword="null"/>.
		/// </param>
		public AdmCustomCommandWrapper(IAdmTop admTop, AdmTopWrapperContext context)
			: base(admTop, context)
		{
		}


		/// <summary>
		/// Gets the ID of the custom command the wrapper represents.
		/// </summary>
		/// <value>
		/// A string representing the ID of the custom command.
		/// </value>
		/// <exception cref="System.Runtime.InteropServices.COMException">
		/// Getting the property failed.
		/// </exception>
		public string CustomCommandId
		{
			get
			{
				return ((IAdmCustomCommand)this.AdmTop).CommandID;
			}
		}


		/// <summary>
		/// Creates an object that can be used to execute the custom command
		/// with the specified parameters.
		/// </summary>
		/// <param name="parameters">The command parameters.</param>
		/// <param name="allowValueReference">
		/// <see langword="true" /> if value references should be explicitly passed
		/// to an operation, <see langword="false" /> if they should be resolved by
		/// the Web Interface and only resulting values should be passed.
		/// </param>
		/// <returns>
		/// The <see cref="IAdmCustomCommandArguments"/> object.
		/// </returns>
		public IAdmCustomCommandArguments CreateCustomCommandArguments(
			ParameterBaseValue[] parameters,
			bool allowValueReference)
		{
			IAdmCustomCommand2 customCommand = this.GetIAdmCustomCommand2();
			IAdmCustomCommandArguments result = customCommand.CreateArguments();

			// Parameter names match case-insensitively; when two share a name the first one is
			// kept.
			Dictionary<string, IAdmParameter> parameterMap = new Dictionary<string, IAdmParameter>(StringComparer.OrdinalIgnoreCase);
			IAdmParameter[] admParameters = customCommand.Parameters;
			if (admParameters != null)
			{
				foreach (IAdmParameter admParameter in admParameters)
				{
					if (admParameter != null && !parameterMap.ContainsKey(admParameter.Name))
					{
						parameterMap.Add(admParameter.Name, admParameter);
					}
				}
			}

			// Values whose name matches no command parameter are silently skipped; a null
			// parameters array throws here.
			foreach (ParameterBaseValue parameterValue in parameters)
			{
				IAdmParameter admParameter;
				if (parameterMap.TryGetValue(parameterValue.Name, out admParameter))
				{
					object curValue = parameterValue.GetValue();
					object rawValue = this.Context.ParameterConvert.ToRawParameterValue(
						curValue,
						admParameter,
						allowValueReference);

					((IAdmArguments)result).SetParameterValue(parameterValue.Name, rawValue);
				}
			}

			return result;
		}


		/// <summary>
		/// Gets information about the custom command parameters.
		/// </summary>
		/// <param name="admTopWrapper">
		/// A <see cref="IAdmTopWrapper"/> instance to resolve property references that
		/// can occur in default values. Usually this is 'self' object.
		/// </param>
		/// <param name="resolveValueReferences">
		/// Whether to resolve value references in the parameters default values.
		/// </param>
		/// <param name="defaultValues">Default values for the command parameters.</param>
		/// <returns>
		/// An array of custom command parameters.
		/// </returns>
		public ParameterInfo[] GetCustomCommandParameters(
			IAdmTopWrapper admTopWrapper,
			bool resolveValueReferences,
			ParameterBaseValue[] defaultValues)
		{
			IAdmCustomCommand2 customCommand = this.GetIAdmCustomCommand2();

			Dictionary<string, ParameterBaseValue> valueMap = new Dictionary<string, ParameterBaseValue>(StringComparer.OrdinalIgnoreCase);
			// Defaults with a null entry are ignored, and for duplicate names the first one wins.
			foreach (ParameterBaseValue parameterValue in defaultValues)
			{
				if (parameterValue != null && !valueMap.ContainsKey(parameterValue.Name))
				{
					valueMap.Add(parameterValue.Name, parameterValue);
				}
			}

			IAdmParameter[] parameters = customCommand.Parameters;
			if (parameters == null)
			{
				return new ParameterInfo[0];
			}

			List<ParameterInfo> result = new List<ParameterInfo>(parameters.Length);
			foreach (IAdmParameter parameter in parameters)
			{
				ParameterBaseValue value;
				if (valueMap.TryGetValue(parameter.Name, out value))
				{
					object curValue = value.GetValue();
					// This writes the default onto the command's own parameter object, so the
					// change stays on that object after this call.
					parameter.DefaultValue = this.Context.ParameterConvert.ToRawParameterValue(
						curValue,
						parameter,
						true);
				}

				string[] warnings = null;
				IAdmParameter admParameter = null;
				if (resolveValueReferences && admTopWrapper != null)
				{
					// Resolving is done only when asked and when an object to resolve against is
					// supplied; otherwise the unresolved parameter and null warnings are used.
					admParameter =
						((IAdmCustomCommandParameter)parameter).ResolveValueReferences(
							admTopWrapper.GetWrappedObject(),
							out warnings);
				}

				ParameterInfo parameterInfo = this.Context.ParameterConvert.FromRawParameter(
					admParameter ?? parameter, !resolveValueReferences);

				parameterInfo.Warnings = warnings;

				result.Add(parameterInfo);
			}

			return result.ToArray();
		}


		/// <summary>
		/// Any failure to get or ping the newer command interface is reported as the service not
		/// supporting the feature, naming the service host and keeping the original as inner
		/// exception.
		/// </summary>
		private IAdmCustomCommand2 GetIAdmCustomCommand2()
		{
			IAdmCustomCommand2 admCustomCommand2 = null;
			try
			{
				admCustomCommand2 = (IAdmCustomCommand2)this.AdmTop;
				admCustomCommand2.PingIAdmCustomCommand2();
			}
			catch (Exception ex)
			{
				throw new NotSupportedException(
					string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate,
					this.Context.Service.DnsHostName),
					ex);
			}

			return admCustomCommand2;
		}
	}
}
