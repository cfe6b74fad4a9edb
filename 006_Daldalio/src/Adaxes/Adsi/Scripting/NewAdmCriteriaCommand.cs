/*
 * Implements New-AdmCriteria, which builds a Criteria, attaches a parser that resolves variables
 * from the caller's PowerShell session, and adds one entry per requested type with the given
 * expression before writing the Criteria to the pipeline.
 */
using System.Management.Automation;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    /// <summary>
    /// Cmdlet for creating <see cref="Criteria"/> objects.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "AdmCriteria")]
    public class NewAdmCriteriaCommand : PSCmdlet
    {
        private string[] type;

        private string expression;

        protected override void ProcessRecord()
        {
            var criteria = new Criteria();

            var resolver = new VariableValueResolver(this.SessionState);
            var parser = new PSExpressionLanguageCriteriaItemParser(resolver);
            // Attaching the parser lets expressions added below refer to variables from the
            // calling session.
            parser.SetTo(criteria);

            var types = Type ?? new string[0];
            // With neither Type nor Expression the criteria stays empty; Expression alone applies
            // to type "*"; Type user,group with an expression calls AddType twice with that
            // expression; Type alone calls AddType with a null expression.
            if (types.Length > 0 || !string.IsNullOrEmpty(Expression))
            {
                if (types.Length == 0)
                {
                    types = new[] { "*" };
                }

                foreach (var t in types)
                {
                    criteria.AddType(t, Expression);
                }
            }

            // False writes the Criteria as one object instead of enumerating it.
            WriteObject(criteria, false);
        }

        [Parameter(Position = 0)]
        public string[] Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        [Parameter(Position = 1)]
        public string Expression
        {
            get { return this.expression; }
            set { this.expression = value; }
        }
    }
}
