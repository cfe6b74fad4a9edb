/*
 * Runs a custom command against the wrapped directory object. ExecuteAsync checks its arguments,
 * then builds a raw argument set from the command's own parameter definitions and the caller's
 * values. It hands the IAdmTop6 call to ExecuteTaskSafe, which supplies the returned task. Values
 * are matched to definitions by name, case-insensitively, and converted through the injected
 * IParameterConvert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

/// <summary>
/// Represents a wrapper for the <see cref="IAdmTop6"/> interface.
/// </summary>
[ServiceRegistration(typeof(ICustomCommandExecutor))]
public class CustomCommandExecutor : BaseAdmTopAdapter<IAdmTop>, ICustomCommandExecutor
{
    private readonly IParameterConvert parameterConvert;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomCommandExecutor"/> class.
    /// </summary>
    /// <param name="adaptee">The wrapped object.</param>
    /// <param name="context">The context.</param>
    public CustomCommandExecutor(IAdmTop adaptee, AdmTopAdapterContext context, IParameterConvert parameterConvert)
         : base(adaptee, context)
    {
        this.parameterConvert = parameterConvert
                                ?? throw new ArgumentNullException(nameof(parameterConvert));
    }

    /// <summary>
    /// Executes the <see cref="ICustomCommand" />.
    /// </summary>
    /// <param name="customCommand">A <see cref="ICustomCommand" />.</param>
    /// <param name="parameterValues">The specified values for parameters of <paramref name="customCommand" />.</param>
    /// <param name="valueRefsAllowed">
    /// A value indicating whether the values specified in <paramref name="parameterValues" />
    /// can be value references.
    /// </param>
    public Task<OperationResult> ExecuteAsync(ICustomCommand customCommand, ParameterValueDtoBase[] parameterValues,
        bool valueRefsAllowed)
    {
        if (customCommand == null)
        {
            throw new ArgumentNullException(nameof(customCommand));
        }

        if (parameterValues == null)
        {
            throw new ArgumentNullException(nameof(parameterValues));
        }

        // Arguments are built outside the delegate passed to ExecuteTaskSafe. A cast or conversion
        // error here is therefore thrown directly from ExecuteAsync, before any task exists.
        IAdmCustomCommandArguments arguments = CreateArguments(customCommand, parameterValues, valueRefsAllowed);
        // The command ID uses the "D" format (hyphen-separated hex groups without braces) with the
        // invariant culture. The cast to IAdmTop6 sits inside the lambda, so it happens only when
        // ExecuteTaskSafe invokes it.
        Task<OperationResult> operation = ExecuteTaskSafe(() => GetAdapteeAs<IAdmTop6>().ExecuteCustomCommand(
            customCommand.CustomCommandId.ToString("D",
                System.Globalization.CultureInfo.InvariantCulture), arguments),
            nameof(IAdmTop6) + "." + nameof(IAdmTop6.ExecuteCustomCommand));

        return operation;
    }

    private IAdmCustomCommandArguments CreateArguments(ICustomCommand customCommand,
        ParameterValueDtoBase[] parameterValues, bool valueRefsAllowed)
    {
        // customCommand must be an adapter exposing its raw IAdmCustomCommand; any other
        // implementation throws InvalidCastException.
        var rawCustomCommand = ((IRawAdapteeProvider<IAdmCustomCommand>)customCommand).Adaptee;
        IAdmCustomCommandArguments arguments = rawCustomCommand.CreateArguments();

        // Null entries are skipped and only the first definition of a name is kept. For example,
        // "Department" followed by "department" keeps the first.
        var parameterByName = new Dictionary<string, IAdmParameter>(StringComparer.OrdinalIgnoreCase);
        var parameters = rawCustomCommand.Parameters;
        if (parameters != null)
        {
            foreach (var parameter in parameters)
            {
                if (parameter != null && !parameterByName.ContainsKey(parameter.Name))
                {
                    parameterByName.Add(parameter.Name, parameter);
                }
            }
        }

        // Values whose names match no definition are dropped without an error.
        foreach (var parameterValue in parameterValues)
        {
            if (parameterByName.TryGetValue(parameterValue.Name, out var admParameter))
            {
                // The matched definition is passed so the value is converted for that parameter;
                // valueRefsAllowed is forwarded unchanged.
                var rawParameterValue = parameterConvert.ToRawParameterValue(
                    parameterValue.GetValue(), admParameter, valueRefsAllowed);

                // The value is set under the caller's spelling of the name, not the definition's.
                arguments.SetParameterValue(parameterValue.Name, rawParameterValue);
            }
        }

        return arguments;
    }
}
