using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Parameters;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Wrapper for <see cref="IAdmCustomCommandInfo"/>.
	/// </summary>
	public class AdmCustomCommandInfoWrapper
	{
		private IAdmCustomCommandInfo admCustomCommandInfo;
		private IParameterConvert parameterConvert;
		private CustomCommandInfo customCommandInfo;


		/// <summary>
		/// Initializes a new instance of the <see cref="AdmCustomCommandInfoWrapper"/> class.
		/// </summary>
		/// <param name="admCustomCommandInfo">
		/// The <see cref="IAdmCustomCommandInfo"/> instance that the
		/// <see cref="AdmCustomCommandInfoWrapper"/> instance represents. Must not be 
		/// <see langword="null"/>.
		/// </param>
		/// <param name="parameterConvert">
		/// The <see cref="IParameterConvert"/> used to convert <see cref="ParameterInfo"/>
		/// to <see cref="IAdmParameter"/> and vice versa. Must not be <see langword="null"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///	<paramref name="admCustomCommandInfo"/> is <see langword="null"/>. 
		/// <para>-or-</para>
		///	<paramref name="parameterConvert"/> is <see langword="null"/>. 
		/// </exception>
		public AdmCustomCommandInfoWrapper
		(
			IAdmCustomCommandInfo admCustomCommandInfo,
			IParameterConvert parameterConvert
		)
		{
			if (admCustomCommandInfo == null)
			{
				throw new ArgumentNullException("admCustomCommandInfo");
			}

			if (parameterConvert == null)
			{
				throw new ArgumentNullException("parameterConvert");
			}

			this.customCommandInfo = null;
			this.admCustomCommandInfo = admCustomCommandInfo;
			this.parameterConvert = parameterConvert;
		}


		/// <summary>
		/// Gets an <see cref="CustomCommandInfo"/> instance representing the custom command info
		/// the wrapper corresponds to.
		/// </summary>
		/// <returns>
		/// An <see cref="CustomCommandInfo"/> instance.
		/// </returns>
		public CustomCommandInfo GetCustomCommandInfo()
		{
			// The result is built once and cached; later changes to the underlying command info
			// are not reflected.
			if (this.customCommandInfo != null)
			{
				return this.customCommandInfo;
			}

			// The cast requires the IAdmCustomCommandInfo2 interface and throws if it is absent.
			IAdmCustomCommandInfo2 admCustomCommandInfo2 = (IAdmCustomCommandInfo2)this.admCustomCommandInfo;
			ParameterInfo[] parameters = null;
			IAdmParameter[] admParameters = admCustomCommandInfo2.Parameters;
			// When the command has no parameters, the parameters argument stays null instead of an
			// empty array.
			if (admParameters != null)
			{
				List<ParameterInfo> parameterInfoList = new List<ParameterInfo>(admParameters.Length);
				foreach (IAdmParameter admParameter in admParameters)
				{
					parameterInfoList.Add(this.parameterConvert.FromRawParameter(admParameter, true));
				}

				parameters = parameterInfoList.ToArray();
			}

			this.customCommandInfo = new CustomCommandInfo(
				new Guid(this.admCustomCommandInfo.Id),
				this.admCustomCommandInfo.Name,
				this.admCustomCommandInfo.Description,
				(int)((object)this.admCustomCommandInfo.Icon ?? 0),
				this.admCustomCommandInfo.Disabled,
				this.admCustomCommandInfo.Confirmation,
				this.admCustomCommandInfo.GetObjectTypes(),
				parameters);

			return this.customCommandInfo;
		}


		/// <summary>
		/// Validates command <paramref name="parameterId"/> using value <paramref name="parameterValue"/>.
		/// </summary>
		/// <param name="parameterId">
		/// Command parameter identifier to validate.
		/// </param>
		/// <param name="parameterValue">
		/// Value to validate with.
		/// </param>
		/// <returns>
		/// <see langword="null"/> when validation succcedes, otherwise error message.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="parameterValue"/> is <see langword="null"/>.
		/// </exception>
		public string ValidateParameter(string parameterId, object parameterValue)
		{
			IAdmParameter parameter = this.GetAdmParameter(parameterId);
			// An unknown parameter id counts as valid.
			if (parameter == null)
			{
				return null;
			}

			// Supress value reference check at the web interface level.
			string stringValue = parameterValue as string;
			// Text holding value references is only resolved later, so it cannot be checked here
			// and is accepted.
			if (stringValue != null && ValueReferenceExpression.ContainsValueReferences(stringValue))
			{
				return null;
			}

			IAdmParameterADObject parameterADObject = parameter as IAdmParameterADObject;
			if (parameterADObject != null)
			{
				DirectoryObjectReference[] objectRefs = parameterValue as DirectoryObjectReference[];
				if (objectRefs != null)
				{
					// Only the count is checked for object references; they bypass the raw
					// conversion and string check below.
					if (!parameterADObject.SelectObjectParameters.AllowMultipleSelection && objectRefs.Length > 1)
					{
						return Strings.ErrorMultipleValuesNotAllowed;
					}

					// First object ref being "null" is a valid case - it means that setting of the AD attribute
					//	should be cancelled
					return null;
				}
			}

			object rawParameterValue = this.parameterConvert.ToRawParameterValue(
				parameterValue,
				parameter,
				true);

			try
			{
				// Conversion to string is the validation: a value the parameter cannot format
				// throws, and its message becomes the error returned.
				parameter.ValueToString(rawParameterValue, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_DEFAULT);
			}
			catch (Exception exception)
			{
				// A check parameter may still accept a raw string matching one of its configured
				// checked, unchecked or undetermined values, case-insensitively, even when
				// formatting fails.
				if (parameter.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK)
				{
					string stringRawParameterValue = rawParameterValue as string;
					if (stringRawParameterValue != null)
					{
						IAdmParameterCheck checkParameter = (IAdmParameterCheck)parameter;
						if (this.isValidCheckValue(stringRawParameterValue, checkParameter.ValueWhenChecked))
						{
							return null;
						}

						if (this.isValidCheckValue(stringRawParameterValue, checkParameter.ValueWhenUnchecked))
						{
							return null;
						}

						// The undetermined value counts only when the parameter allows three
						// states.
						if (checkParameter.ThreeStateCheck &&
							this.isValidCheckValue(stringRawParameterValue, checkParameter.ValueWhenUndetermined))
						{
							return null;
						}
					}
				}

				return exception.Message;
			}

			return null;
		}


		/// <summary>
		/// Converts raw command parameter value to typed <see cref="ParameterBaseValue"/> value.
		/// </summary>
		/// <param name="parameterId">
		/// Command parameter identifier to convert value.
		/// </param>
		/// <param name="rawValue">
		/// Raw value to convert.
		/// </param>
		/// <returns>
		/// <see cref="ParameterBaseValue"/> object and <see langword="null"/> if conversion error takes place.
		/// </returns>
		public ParameterBaseValue ConvertParameterValueFromRaw(string parameterId, object rawValue)
		{
			IAdmParameter parameter = this.GetAdmParameter(parameterId);
			if (parameter == null)
			{
				return null;
			}

			ParameterBaseValue result = null;
			// A null raw value stays null instead of being converted.
			object parameterValue = rawValue == null ?
				null : // NeutralValueSpecified == false in <see cref="DefaultValue"/> raw value
				this.parameterConvert.FromRawParameterValue(
					rawValue,
					parameter,
					true);

			// The generic type must match what the converter yields for each parameter type, since
			// the cast inside CreateDefaultValue throws on a mismatch.
			switch (parameter.Type)
			{
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATE:
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_NUMBER:
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
					result = this.CreateDefaultValue<string>(parameter.Type, parameterValue);
					break;
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
					result = this.CreateDefaultValue<object>(parameter.Type, parameterValue);
					break;
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_OPTION:
					result = this.CreateDefaultValue<string[]>(parameter.Type, parameterValue);
					break;
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_ADOBJECT:
					result = this.CreateDefaultValue<DirectoryObjectReference[]>(parameter.Type, parameterValue);
					break;
				default:
					result = this.CreateDefaultValue<object>(parameter.Type, parameterValue);
					break;
			}

			return result;
		}


		/// <summary>
		/// Converts typed <see cref="ParameterBaseValue"/> value
		/// to raw command parameter value.
		/// </summary>
		/// <param name="parameterId">
		/// Command parameter identifier to convert value.
		/// </param>
		/// <param name="value">
		/// Value to convert.
		/// </param>
		/// <returns>
		/// Raw command parameter value.
		/// </returns>
		public object ConvertParameterValueToRaw(string parameterId, object value)
		{
			IAdmParameter parameter = this.GetAdmParameter(parameterId);
			if (parameter == null)
			{
				return null;
			}

			return this.parameterConvert.ToRawParameterValue(value, parameter, true);
		}


		private IAdmParameter GetAdmParameter(string parameterId)
		{
			IAdmParameter[] parameters = ((IAdmCustomCommandInfo2)this.admCustomCommandInfo).Parameters;
			if (parameters != null)
			{
				for (int i = 0; i < parameters.Length; ++i)
				{
					// Ids are matched case-sensitively and the first match wins.
					if (parameters[i].ID.Equals(parameterId, StringComparison.Ordinal))
					{
						return parameters[i];
					}
				}
			}

			return null;
		}


		private ParameterBaseValue CreateDefaultValue<T>(
			ADM_PARAMETERTYPE_ENUM parameterType,
			object parameterValue)
		{
			// The cast throws InvalidCastException when the value is not a T; a null value passes
			// for reference types.
			return new ParameterValue<T>(parameterType, null, (T)parameterValue);
		}


		private bool isValidCheckValue(string defaultValue, string valueWhen)
		{
			bool result;

			// Empty values and values holding value references never match, so such a configured
			// value cannot make a check value valid.
			result = !string.IsNullOrEmpty(valueWhen) &&
				!ValueReferenceExpression.ContainsValueReferences(valueWhen) &&
				valueWhen.Equals(defaultValue, StringComparison.OrdinalIgnoreCase);

			return result;
		}
	}
}
