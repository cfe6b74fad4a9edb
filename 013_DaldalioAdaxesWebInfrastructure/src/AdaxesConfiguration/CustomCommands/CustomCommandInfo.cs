/*
 * Adapts a custom command's info object for the web layer, exposing its id, a DTO of its settings
 * and parameters, and per-parameter value conversion and validation. Every parameter operation
 * first finds the raw parameter by exact ID; if no parameter matches, the operation returns null.
 * Conversions go through IParameterConvert in both directions. GetDto builds its result once and
 * keeps it for the lifetime of this instance. GetValueValidationError returns null for an
 * acceptable value and an error message otherwise.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Collections.Generic;
using CustomCommandDto = Daldalio.Adaxes.Models.WebApp.CustomCommandDto;


namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.CustomCommands
{
    /// <summary>
    /// <see cref="ICustomCommandInfo"/>
    /// </summary>
    [ServiceRegistration(typeof(ICustomCommandInfo))]
    public class CustomCommandInfo : BaseAdsiAdapter<IAdmCustomCommandInfo>, ICustomCommandInfo
    {
        private readonly IParameterConvert parameterConvert;

        /// <summary>
        /// Set on the first GetDto call and never cleared, so later changes to the underlying
        /// command are not reflected by this instance.
        /// </summary>
        private CustomCommandDto commandDtoCache;

        public CustomCommandInfo(IAdmCustomCommandInfo adaptee, AdsiAdapterContext context, IParameterConvert parameterConvert)
            : base(adaptee, context)
        {
            this.parameterConvert = parameterConvert
                ?? throw new ArgumentNullException(nameof(parameterConvert));
        }

        #region ICustomCommandInfo Members

        public Guid Id => new Guid(Adaptee.Id);

        /// <summary>
        /// <see cref="ICustomCommandInfo.GetDto"/>
        /// </summary>
        public CustomCommandDto GetDto()
        {
            // Refresh command's info is slow enough - let's use it with a good caution, 
            // only during one http-request serve period
            if (commandDtoCache != null)
                return commandDtoCache;

            // A command with null Parameters produces a DTO whose parameter array is null, not
            // empty.
            var cmdParamList = Adaptee.Parameters;
            ParameterInfoDtoBase[] paramDtos = null;

            if (cmdParamList != null)
            {
                var list = new List<ParameterInfoDtoBase>(cmdParamList.Length);

                foreach (var item in cmdParamList)
                    list.Add(parameterConvert.FromRawParameter(item, true));

                paramDtos = list.ToArray();
            }

            this.commandDtoCache = new CustomCommandDto(
                new Guid(Adaptee.Id),
                Adaptee.Name,
                Adaptee.DN,
                Adaptee.Description,
                (int)(Adaptee.Icon ?? default(int)),
                Adaptee.Disabled,
                Adaptee.Confirmation,
                Adaptee.GetObjectTypes(),
                paramDtos);

            return this.commandDtoCache;
        }

        /// <summary>
        /// <see cref="ICustomCommandParameterValueConvert.GetValueValidationError(string, object)"/>
        /// </summary>
        public string GetValueValidationError(string parameterId, object value)
        {
            // An unknown parameter ID is reported as valid.
            var admParam = GetAdmParameter(parameterId);

            if (admParam == null)
                return null;

            // Strings containing value references are accepted as they are, because they can only
            // be checked once the references are resolved.
            if (value is string sv && ValueReferenceExpression.ContainsValueReferences(sv))
                return null; //No default value check for value references

            var param = admParam as IAdmParameterDirectoryObject;
            // For directory-object parameters given as a reference array, only the count is
            // checked: two references on a single-selection parameter fail, and any other count
            // passes. A value of another shape falls through to the general check below.
            if (param != null && value is DirectoryObjectReferenceDto[] ord)
            {
                // For some reason single/multiple selection check is overridden
                if (!param.SelectObjectParameters.AllowMultipleSelection && ord.Length > 1)
                    return Resources.Strings.ErrorMultipleValuesNotAllowed;

                return null;
            }

            object rawVal = this.parameterConvert.ToRawParameterValue(value, admParam, true);

            try
            {
                // Formatting the raw value is used as the validation itself: the output is
                // discarded, and only whether it throws matters.
                admParam.ValueToString(rawVal, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
                return null;
            }
            catch (Exception ex)
            {
                // A check-box parameter can hold a string that formatting rejects but that equals
                // one of its configured states. Such a value is accepted if it matches the checked
                // or unchecked value, or the undetermined value when the parameter has three
                // states.
                if (admParam.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK
                    && rawVal is string s)
                {
                    var boolParam = (IAdmParameterCheck)admParam;
                    if (IsValidCheckValue(s, boolParam.ValueWhenChecked))
                        return null;
                    if (IsValidCheckValue(s, boolParam.ValueWhenUnchecked))
                        return null;
                    if (boolParam.ThreeStateCheck && IsValidCheckValue(s, boolParam.ValueWhenUndetermined))
                        return null;
                }

                // The exception message becomes the validation error returned to the caller.
                return ex.Message; //rawVal not matching current admParam
            }
        }

        public ParameterValueDtoBase ConvertFromRaw(string parameterId, object rawValue)
        {
            var admParam = GetAdmParameter(parameterId);

            if (admParam == null)
                return null;

            ParameterValueDtoBase result;

            // A null raw value skips conversion and gives a DTO with a null value.
            object rawProcessedValue = rawValue == null ? null :
                (this.parameterConvert.FromRawParameterValue(rawValue, admParam, true));

            // The element type depends on the parameter type: list and date-time become string,
            // check-list becomes string[], directory-object becomes DirectoryObjectReferenceDto[],
            // and everything else is kept as object. The ADM enum is cast to ParameterType by its
            // numeric value.
            switch (admParam.Type)
            {
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
                    result = CreateDefaultValue<string>((ParameterType)admParam.Type, rawProcessedValue);
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
                    result = CreateDefaultValue<object>((ParameterType)admParam.Type, rawProcessedValue);
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST:
                    result = CreateDefaultValue<string[]>((ParameterType)admParam.Type, rawProcessedValue);
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
                    result = CreateDefaultValue<DirectoryObjectReferenceDto[]>((ParameterType)admParam.Type, rawProcessedValue);
                    break;
                default:
                    result = CreateDefaultValue<object>((ParameterType)admParam.Type, rawProcessedValue);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts a caller value to the raw form of the parameter with the given ID, or returns
        /// null for an unknown ID.
        /// </summary>
        public object ConvertToRaw(string parameterId, object value)
        {
            var admParam = GetAdmParameter(parameterId);
            if (admParam == null)
                return null;

            return this.parameterConvert.ToRawParameterValue(value, admParam, true);
        }

        #endregion ICustomCommandParameterValueConvert Members

        /// <summary>
        /// Reads Adaptee.Parameters on every call and returns the first parameter whose ID matches
        /// exactly, using a case-sensitive ordinal comparison.
        /// </summary>
        private IAdmParameter GetAdmParameter(string parameterId)
        {
            IAdmParameter[] paramList = Adaptee.Parameters;

            if (!paramList.IsNullOrEmpty())
            {
                foreach (IAdmParameter param in paramList)
                    if (param.ID.Equals(parameterId, StringComparison.Ordinal))
                        return param;
            }

            return null;
        }

        private static ParameterValueDtoBase CreateDefaultValue<T>(ParameterType parameterType,
            object parameterValue)
        {
            // The cast throws InvalidCastException if the converted value is not a T; a null value
            // passes the cast. The DTO's name is left null.
            return new ParameterValueDto<T>(parameterType, null, (T)parameterValue);
        }

        /// <summary>
        /// Rejects configured state values that are empty or contain value references. A remaining
        /// value must equal the given string ignoring case, so "TRUE" matches a configured "True".
        /// </summary>
        private static bool IsValidCheckValue(string defaultValue, string valueWhen)
        {
            return !string.IsNullOrEmpty(valueWhen)
                && !ValueReferenceExpression.ContainsValueReferences(valueWhen)
                && valueWhen.Equals(defaultValue, StringComparison.OrdinalIgnoreCase);
        }
    }
}
