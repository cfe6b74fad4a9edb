/*
 * Builds one Criteria object from optional type names and a PowerShell-style expression and writes
 * it without enumeration. The parser is attached with a resolver over the session state, so it can
 * resolve variables in the expression.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.New, "AdmCriteria")]
    public class NewAdmCriteriaCommand : PSCmdlet
	{
        private string[] type;
        [Parameter(Position = 0)]
        public string[] Type
        {
            get { return type; }
            set { type = value; }
        }

        private string expression;
        [Parameter(Position = 1)]
        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }

		protected override void ProcessRecord()
		{
			Criteria criteria = new Criteria();
			new PSExpressionLanguageCriteriaItemParser(
                new VariableValueResolver(SessionState))
				.SetTo(criteria);

            String[] types = Type ?? Array.Empty<String>();
            // With neither types nor an expression, an empty Criteria is written. An expression
            // alone is applied to "*". Types alone call AddType(t, null) for each type; for
            // example, -Type user,group adds two entries with no expression.
            if (types.Length != 0 || !String.IsNullOrEmpty(Expression))
            {
                if (types.Length == 0)
                {
                    types = new String[] { "*" };
                }
                foreach (String t in types)
                {
                    criteria.AddType(t, Expression);
                }
            }
			WriteObject(criteria, false);
		}
    }
}
