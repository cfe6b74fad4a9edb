/*
 * Turns stored parameter values into display text, chosen by parameter type. GetValuesDisplayText
 * handles each type in a switch: check boxes become state names, dates are reformatted, list and
 * property-name values are swapped for display names, and passwords are masked. Directory-object
 * and check-list values go to their own helpers. Most branches give one string or none, while
 * directory-object values can give one string per object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Strings = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.Parameters
{
    internal static class AdmParameterDisplayUtils
    {
        /// <summary>
        /// Gets parameter value display text.
        /// </summary>
        public static string[] GetValuesDisplayText(IAdmParameter param, string value, object valueObj)
        {
            // A null parameter gives null, not an empty array.
            if (param == null)
                return null;

            string resValue = value;

            switch (param.Type)
            {
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:

                    // -1 marks an unknown state until one of the steps below sets it.
                    var stateForDisplay = -1;
                    if (valueObj == null)
                    {
                        // check parameter, where user has not selected any option
                        stateForDisplay = ((IAdmParameterCheck)param).DefaultState;
                    }
                    else
                    {
                        try
                        {
                            // Only the three defined states are accepted; any other integer leaves
                            // -1, so the state is then looked up from the serialized value.
                            var convertedState = AdmParameterCheck.ConvertToInt32(valueObj);
                            if (convertedState == (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_CHECKED
                                || convertedState == (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED
                                || convertedState == (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNDETERMINED)
                            {
                                stateForDisplay = convertedState;
                            }
                        }
                        catch (Exception)
                        {
                            // this way is used only for currently obsolete fields (Condition, Action): invoked scripts 
                            // could possibly throw Adaxes exception ‘Incorrect parameter value’ (usually thrown from
                            // AdmParameterCheck.ConvertToInt32) if user submitted incorrect checkbox working mode;
                            // so for them we could not recognize check state: checkbox is disabled and we have string 
                            // representation of it’s value
                            var svalue = valueObj as string;
                            // A string that cannot be converted is shown as is; other values fall
                            // through to the lookup by value.
                            if (svalue != null)
                                return new[] { svalue };
                        }
                        if (stateForDisplay == -1)
                        {
                            // check parameter, where user has selected one of the check options
                            stateForDisplay = ((IAdmParameterCheck)param).GetStateByValue(value);
                        }
                    }

                    // A state that is still unknown shows the not-available text.
                    resValue = GetCheckParamValueText(stateForDisplay);
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
                    DateTime date;
                    // Text that parses in the current culture is shown in the short date and time
                    // format; anything else is shown unchanged.
                    if (!string.IsNullOrEmpty(resValue)
                        && DateTime.TryParse(resValue, CultureInfo.CurrentCulture, DateTimeStyles.RoundtripKind, out date))
                        resValue = date.ToString("g", CultureInfo.CurrentCulture);
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
                    // A value that matches no predefined entry is shown raw.
                    var predefValue = ((IAdmParameterListOfValues)param).GetPredefinedValue(value);
                    if (predefValue != null)
                        resValue = predefValue.DisplayName;
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST:
                    resValue = GetCheckListParamValueText((IAdmParameterCheckList)param, value, valueObj);
                    break;
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME:
                    if (!string.IsNullOrEmpty(value))
                    {
                        var options = new GetPropertyDisplayNameOptions
                        {
                            NoContextDomain = true,
                        };
                        var param2 = ((IAdmParameterPropertyName)param);
                        // Object type GUIDs are mapped to class names through the schema, keeping
                        // the GUID text where the schema has no such class, and the names are
                        // passed to GetDisplayNameEx.
                        if (!param2.ObjectTypeGuids.IsNullOrEmpty())
                        {
                            options.ObjectClasses = Array.ConvertAll(param2.ObjectTypeGuids,
                                guid =>
                                {
                                    var objectClass = ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(new Guid(guid));
                                    return objectClass?.Name ?? guid;
                                });
                        }
                        
                        resValue = PropertyNameHelper.GetDisplayNameEx(value, ServiceContext.Instance, options);
                    }
                    break;    
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
                    // Returns directly, so there can be one entry per object.
                    return GetAdObjectParameterValuesDisplayText(param, valueObj);
                case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
                    // Passwords are masked even when empty, so this branch always returns one
                    // element.
                    if (((IAdmParameterText2)param).ValueType == ParameterTextValueType.Password)
                        resValue = "******";
                    break;
            }

            // An empty or null result gives an empty array.
            return !string.IsNullOrEmpty(resValue) ? new string[] { resValue } : Array.Empty<string>();
        }

        /// <summary>
        /// Gets displayed text for checkbox (check) parameter value.
        /// </summary>
        /// <param name="checkState">Checkbox (check) parameter state.</param>
        /// <returns>UI text for checkbox (check) parameter state.</returns>
        public static string GetCheckParamValueText(int checkState)
        {
            switch (checkState)
            {
                case (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED:
                    return ParameterStrings.ParamValueCheckUnchecked;
                case (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_CHECKED:
                    return ParameterStrings.ParamValueCheckChecked;
                case (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNDETERMINED:
                    return ParameterStrings.ParamValueCheckUndetermined;
                // Any value other than the three states, including -1, maps to the not-available
                // text.
                default:
                    return Strings.NotAvailable;
            }
        }

        #region Private.

        private static string[] GetAdObjectParameterValuesDisplayText(IAdmParameter param, object valueObj)
        {
            var valuesDisplayText = new List<string>();

            // An object array is used as is and a non-empty string is wrapped; any other value, or
            // an empty string, gives an empty result.
            var values = valueObj as object[];
            if (values == null && !string.IsNullOrEmpty(valueObj as string))
                values = new[] { valueObj };

            if (values != null && values.Length > 0)
            {
                foreach (var valueItem in values)
                {
                    var str = valueItem as string;
                    // Non-string items are shown through ToString, while empty strings and nulls
                    // are dropped.
                    if (string.IsNullOrEmpty(str))
                    {
                        if (valueItem != null)
                        {
                            str = valueItem.ToString();
                            if (!string.IsNullOrEmpty(str))
                                valuesDisplayText.Add(str);
                        }
                        continue;
                    }

                    string originalValue;
                    try
                    {
                        // Each string is serialized through the parameter itself; an empty result
                        // or any exception falls back to the raw string.
                        originalValue = param.ValueToString(valueItem, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
                        if (string.IsNullOrEmpty(originalValue))
                        {
                            valuesDisplayText.Add(str);
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        valuesDisplayText.Add(str);
                        continue;
                    }

                    // Text that is a valid DN is replaced by the object's name, read through an
                    // AdsPath built from it; other text is shown as serialized.
                    if (!string.IsNullOrEmpty(originalValue) && DN.IsValid(originalValue))
                    {
                        originalValue = ObjectNameHelper.GetObjectName(
                            new AdsPath("Adaxes", null, originalValue),
                            ObjectNameFormattingOptions.None);
                    }

                    valuesDisplayText.Add(originalValue);
                }
            }
            else
                return Array.Empty<string>();

            return valuesDisplayText.ToArray();
        }

        private static string GetCheckListParamValueText(IAdmParameterCheckList checkList, string value, object valueObj)
        {
            // Values are matched to items by index, so the raw value is returned when the values
            // cannot be split or their count differs from the number of items.
            var items = AdmParameterCheckList.ConvertToValueArray(checkList, valueObj, false);
            if (items == null)
                return value;

            var parameterCheckItems = checkList.Items;
            if (parameterCheckItems == null)
                return value;

            if (items.Length != parameterCheckItems.Length)
                return value;

            var strValue = new System.Text.StringBuilder();
            for (int i = 0; i < items.Length; i++)
            {
                var param = checkList.Items[i];
                // Null items or null values are skipped.
                if (param == null)
                    continue;

                var arrValue = items[i];
                if (arrValue == null)
                    continue;

                int state;
                try
                {
                    // When the value is not a number, its serialized form is looked up with the
                    // item's GetStateByValue.
                    state = AdmParameterCheck.ConvertToInt32(arrValue);
                }
                catch (Exception)
                {
                    var serializedVal = param.ValueToString(arrValue, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
                    state = param.GetStateByValue(serializedVal);
                }

                // Only checked items are listed: with A checked, B unchecked and C checked, the
                // text is 'A, C'; items with no display name are left out.
                if ((int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_CHECKED == state)
                {
                    var val = param.DisplayName;
                    if (!string.IsNullOrEmpty(val))
                    {
                        if (strValue.Length != 0)
                            strValue.Append(", ");

                        strValue.Append(val);
                    }
                }
            }
            
            return strValue.ToString();
        }

        #endregion
    }
}
