/*
 * Imports the module's assembly into a default session state, opens a runspace on it, and runs
 * scripts through a helper that returns both the output objects and the error stream. The test
 * counts the module's commands and finds its provider and drive. It then checks that
 * New-AdmCriteria turns an expression into one simple item and reports an incomplete expression as
 * an error record.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.PowerShellModule.Commands;
using Xunit;

namespace Security.Tests.PowerShellModule
{
    /// <summary>
    /// The module's net10.0 build imported into a PowerShell 7 runspace, as Import-Module loads
    /// it: its cmdlets and provider register, and New-AdmCriteria builds criteria through the module's own
    /// expression parser, with no service.
    /// </summary>
    public class PowerShellModuleImportTests
    {
        [Fact]
        public void Import_RegistersCmdletsAndProvider_AndNewAdmCriteriaParsesTheExpression()
        {
            var state = InitialSessionState.CreateDefault2();
            // The module is imported from the file path of the assembly the test project
            // references.
            state.ImportPSModule(typeof(NewAdmCriteriaCommand).Assembly.Location);
            using var runspace = RunspaceFactory.CreateRunspace(state);
            runspace.Open();

            var commands = Run(runspace, "Get-Command -Module Daldalio.Adaxes.PowerShellModule", out _);
            // The exact count pins the set of exported commands, so adding or removing a cmdlet
            // changes it.
            Assert.Equal(41, commands.Count);
            Assert.Contains(commands, c => c.Properties["Name"].Value.Equals("New-AdmCriteria"));
            Assert.NotNull(runspace.SessionStateProxy.Provider.GetOne("AdaxesActiveDirectory"));
            Assert.Equal("AdaxesActiveDirectory", runspace.SessionStateProxy.Drive.Get("Adaxes").Provider.Name);

            var criteria = (Criteria)Assert.Single(
                Run(runspace, "New-AdmCriteria -Type user -Expression \"department -eq 'Sales'\"", out _)).BaseObject;
            Assert.Equal(new[] { "user" }, criteria.ObjectTypes);
            var item = (SimpleCriteriaItem)Assert.Single(criteria["user"].Items);
            Assert.Equal(("department", "eq"), (item.Property, item.Operator));
            Assert.Equal(new object[] { "Sales" }, item.Values);

            // An expression with no right-hand value fails. The failure arrives on the error
            // stream rather than being thrown, so it is read from errors.
            Run(runspace, "New-AdmCriteria -Type user -Expression 'department -eq'", out var errors);
            Assert.IsType<InvalidFilterException>(Assert.Single(errors).Exception);
        }

        private static Collection<PSObject> Run(Runspace runspace, string script, out Collection<ErrorRecord> errors)
        {
            // Each call gets a new PowerShell instance on the shared runspace, so errors read here
            // never include those of earlier scripts.
            using var shell = PowerShell.Create(runspace);
            var results = shell.AddScript(script).Invoke();
            errors = shell.Streams.Error.ReadAll();
            return results;
        }
    }
}
