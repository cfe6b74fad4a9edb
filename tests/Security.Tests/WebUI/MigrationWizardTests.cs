using System;
using System.IO;
using Security.Tests.WebUIConfiguration;
using Xunit;

namespace Security.Tests.WebUI
{
    /// <summary>
    /// The migration wizard's (008, net48) pages, run under Mono as ConfiguratorSettingsTests runs the
    /// configurator's code: a small program, compiled with mcs, loads the wizard's assembly from its
    /// output and calls the internal classes by reflection.
    /// </summary>
    public class MigrationWizardTests
    {
        [Fact]
        public void ReadyPage_NewPortalAfterManyExistingMappings_IsListed()
        {
            // Twelve checked mappings onto existing portals (no destination chosen), then one onto a
            // portal to be created.
            string output = Run(@"
using System; using System.Collections; using System.Collections.Generic; using System.Reflection;
static class Program {
  static void Main(string[] args) {
    const BindingFlags All = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    Assembly asm = Assembly.LoadFrom(args[0]);
    string ns = ""Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration."";
    Type itemType = asm.GetType(ns + ""ConfigurationMapItem"", true);
    object wizard = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(asm.GetType(ns + ""MigrateConfigurationWizard"", true));
    var map = (IList)wizard.GetType().GetProperty(""ConfigMap"").GetValue(wizard, null);
    for (int i = 0; i < 12; i++)
      map.Add(Activator.CreateInstance(itemType, All, null, new object[] { true, ""old"" + i, null }, null));
    object portal = Activator.CreateInstance(asm.GetType(ns + ""DestinationConfigItem"", true), new object[] { ""new"", ""New portal"", false });
    map.Add(Activator.CreateInstance(itemType, All, null, new object[] { true, ""new"", portal }, null));
    object page = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(asm.GetType(ns + ""ReadyPage"", true));
    page.GetType().GetField(""wizard"", All).SetValue(page, wizard);
    foreach (string name in (List<string>)page.GetType().GetMethod(""GetNewWebInterfaces"", All).Invoke(page, null))
      Console.Write(""["" + (name ?? ""more"") + ""]"");
  }
}
");
            Assert.Equal("[New portal*]", output);
        }

        private static string Run(string program)
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 008's lies
            // in 008_DaldalioAdaxesWebMigrationUI/bin/<configuration>/net48 of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string root = testOutput.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
            string wizard = Path.Combine(root, "008_DaldalioAdaxesWebMigrationUI", "bin", testOutput.Parent.Name,
                "net48", "Daldalio.Adaxes.Web.Migration.UI.exe");

            string dir = Directory.CreateTempSubdirectory("migration-wizard").FullName;
            try
            {
                File.WriteAllText(Path.Combine(dir, "Program.cs"), program);
                ConfiguratorSettingsTests.Exec("mcs", "-out:Program.exe Program.cs", dir);
                return ConfiguratorSettingsTests.Exec("mono", "Program.exe \"" + wizard + "\"", dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
