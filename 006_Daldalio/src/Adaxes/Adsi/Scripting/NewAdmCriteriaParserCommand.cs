/*
 * Implements New-AdmCriteriaParser, which writes one PSExpressionLanguageCriteriaItemParser whose
 * variable references resolve against the calling session's state.
 */
using System.Management.Automation;

using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    /// <summary>
    /// Cmdlet for creating instances of <see cref="PSExpressionLanguageCriteriaItemParser"/>.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "AdmCriteriaParser")]
    public class NewAdmCriteriaParserCommand : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            var resolver = new VariableValueResolver(this.SessionState);
            var psParser = new PSExpressionLanguageCriteriaItemParser(resolver);

            // False writes the parser as one object instead of enumerating it.
            this.WriteObject(psParser, false);
        }
    }
}
