/*
 * Turns a custom command's parameter values into one display string of "name: values" pairs, plain
 * or XML-flavoured according to the formatter created at construction. FormatArguments walks the
 * command's parameters, asks FormatParamValues for each one's value strings and joins everything
 * with the formatter's separator. FormatParamValues reads both the raw value and its string form,
 * and falls back to a not-available text when the string read throws and the raw value is neither
 * a string nor an array. GetDisplayParamValues renders directory-object values as short object
 * names when that mode is on, and otherwise uses the shared display-text helper. The instance owns
 * its formatter and disposes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal class AdmCustomCommandArgumentsFormatter : IDisposable
{
    private readonly bool isShortObjNameFormat;
    private readonly Utils.OperationNameFormatter formatter;

    internal AdmCustomCommandArgumentsFormatter(bool isXml, bool isShortObjNameFormat)
    {
        this.isShortObjNameFormat = isShortObjNameFormat;
        formatter = Utils.OperationNameFormatter.Create(isXml);
    }

    public void Dispose()
    {
        formatter.Dispose();
    }

    /// <summary>
    /// The same separator joins the values within a parameter and the parameters themselves. For
    /// example, parameter A with values x and y and parameter B with value z give "A:
    /// x&lt;sep&gt;y&lt;sep&gt;B: z", with names and values wrapped by the formatter.
    /// </summary>
    internal string FormatArguments(IAdmCustomCommand command, IAdmCustomCommandArguments args)
    {
        var parameters = command.Parameters;
        // A command with no parameters yields an empty string, whatever values args holds.
        if (parameters == null || parameters.Length == 0)
        {
            return string.Empty;
        }

        var sb = new StringBuilder();
        for (int i = 0; i < parameters.Length; i++)
        {
            var parameter = parameters[i];
            var paramValues = FormatParamValues(parameter, args);
            string displayName = parameter.DisplayName;

            var paramValueSB = new StringBuilder();
            for (int j = 0; j < paramValues.Length; j++)
            {
                paramValueSB.Append(paramValues[j]);
                if (j < paramValues.Length - 1)
                    paramValueSB.Append(formatter.GetSeparator());
            }

            if (i != 0)
                sb.Append(formatter.GetSeparator());

            sb.AppendFormat(
                CultureInfo.InvariantCulture,
                "{0}: {1}",
                formatter.EnclosePropertyName(displayName),
                paramValueSB.ToString());
        }

        return sb.ToString();
    }

    internal string[] FormatParamValues(IAdmParameter parameter, IAdmCustomCommandArguments args)
    {
        // The raw value is read first so that it is still available when the string read below
        // throws.
        object? valObj = args.GetParameterValueAsIs(parameter.Name);
        string? valString;

        try
        {
            valString = args.GetParameterValue(parameter.Name, default);
        }
        catch (Exception)
        {
            valString = valObj as string;
            // A raw string or array value still goes on to display formatting; for an array,
            // valString stays null.
            if (valString == null && (valObj == null || !valObj.GetType().IsArray))
                return [formatter.EscapeString(Adsi.Resources.Strings.NotAvailable)];
        }

        return GetDisplayParamValues(parameter, valObj, valString);
    }

    private string[] GetDisplayParamValues(
        IAdmParameter parameter,
        object? valObj,
        string? valString)
    {
        var paramValuesStrList = new List<string>();

        // The short-name path applies only when all three conditions hold: there is a value, the
        // parameter is a directory object, and short names are requested.
        if (valObj != null &&
            parameter.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT &&
            isShortObjNameFormat)
        {
            try
            {
                var objNameValues = AdmParameterDirectoryObject.GetADObjectArray(valObj);
                if (objNameValues != null && objNameValues.Length > 0)
                {
                    foreach (var objName in objNameValues)
                    {
                        var objPath = AdmParameterDirectoryObject.GetObjectDN(objName);
                        var admPath = new Adsi.AdsPath(null, objPath);

                        paramValuesStrList.Add(formatter.EnclosePropertyValue(
                            Utils.ObjectNameHelper.GetObjectName(admPath, Utils.ObjectNameFormattingOptions.None)));
                    }
                }

                // A null or empty object array returns an empty result here, without the
                // empty-value placeholder used below.
                return paramValuesStrList.ToArray();
            }
            catch (Exception)
            {
                // Any failure discards partially built names and falls through to the generic
                // display-text path.
                paramValuesStrList.Clear();
            }
        }

        string[]? valStringArr = AdmParameterDisplayUtils.GetValuesDisplayText(parameter, valString, valObj);
        // With no display text at all, one escaped placeholder stands in for the value.
        if (valStringArr == null || valStringArr.Length == 0)
            paramValuesStrList.Add(formatter.EscapeString(Adsi.Resources.ParameterStrings.EmptyParamValue));
        else
        {
            foreach (var valueStr in valStringArr)
                paramValuesStrList.Add(formatter.EnclosePropertyValue(valueStr));
        }

        return paramValuesStrList.ToArray();
    }
}
