/*
 * Pipelined operation that applies pending Exchange mail-parameter changes to its parent object.
 * It builds its display name from a localized template and, when asked for a command, turns the
 * parameters into a client-sent action command against the non-pipelined object.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class SetExchangeMailParametersOperation : PipelinedObjectOperation
{
    private readonly IAdmExchangeMailParameters mailParameters;

    public SetExchangeMailParametersOperation(AdmObjectPipelined parentObject, IAdmExchangeMailParameters mailParameters)
        : base(parentObject)
    {
        if (mailParameters == null)
        {
            throw new ArgumentNullException("mailParameters");
        }
        this.mailParameters = mailParameters;
    }

    protected override string BuildOperationNameWithoutCommand()
    {
        return string.Format(CultureInfo.CurrentCulture, global::Daldalio.Adaxes.Resources.ActionNameTemplates.ModifyMailSettingsPresentCapitalized, ObjectNameForOperationName);
    }

    protected override ICommand CreateCommand(bool resolveValueRefs)
    {
        // This call comes before the modification test, so it runs even when no command results.
        base.ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
        // With no modifications recorded, null is returned and no command is built.
        if (!((IAdmExchangeParametersContainer)mailParameters).ContainsModifications)
        {
            return null;
        }
        return new SetExchangeMailParametersAction(base.ParentObject.ObjectInfo.ClientContext, false)
        {
            MailParameters = mailParameters
        }.ToCommand(base.ParentObject.NonPipelinedObject, CommandSender.Client, base.ParentObject.ObjectInfo.ClientContext);
    }
}
