/*
 * Checks controls and value processors from the web interface's net48 assembly. It writes a small
 * C# program, compiles it with mcs against that assembly's output folder, runs it under Mono and
 * compares what it prints. Each test supplies only the body of Main, and Run wraps it between
 * Prologue and the closing braces. Run uses the Exec helper from the configurator tests for both
 * the compiler and the runtime. The temporary folder holding the program is removed whether the
 * steps pass or fail.
 */
using System;
using System.IO;
using Security.Tests.WebUIConfiguration;
using Xunit;

namespace Security.Tests.WebUI
{
    /// <summary>
    /// The WebForms web interface's (007, net48) controls and value processors, run under Mono: a small
    /// program, compiled with mcs against 007's assembly, builds them outside the request pipeline.
    /// </summary>
    public class WebUIControlsTests
    {
        /// <summary>
        /// Opens Main, which the braces appended in Run close. Texts answers any resource key with
        /// "text of " plus the key, so a test can see which key was looked up. Flags registers one
        /// description, under flag value 2. All lets reflection reach non-public members.
        /// </summary>
        private const string Prologue = @"
using System; using System.Collections.Generic; using System.IO; using System.Reflection; using System.Web.UI;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
class Texts : Daldalio.Adaxes.Web.Utils.GlobalResourceRetriever {
  public override string GetResource(string key) { return ""text of "" + key; }
}
class Flags : FlagPropertyValueProcessor {
  public Flags() : base(""flags"", ""Strings,Title"", ""Strings,Description"") { }
  protected override string ClientScriptTypeName { get { return ""Flags""; } }
  protected override void InitFlagDescriptions(IDictionary<int, string> value) { value.Add(2, ""Strings,Disabled""); }
}
static class Program {
  const BindingFlags All = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
  static void Main(string[] args) {
";

        [Fact]
        public void ComboBox_ValueSetOnTheServer_IsRenderedInItsInput()
        {
            // The input must carry the value, else the next postback sends it back empty.
            string output = Run(@"
    var box = new Daldalio.Adaxes.Web.UI.Common.Controls.ComboBox();
    box.Value = ""First pet"";
    var text = new StringWriter();
    // The link after the input reads a site resource, which a plain run does not have.
    try { box.GetType().GetMethod(""RenderContents"", All).Invoke(box, new object[] { new HtmlTextWriter(text) }); }
    catch (TargetInvocationException) { }
    Console.Write(text.ToString().Contains(""value=\""First pet\"""") ? ""rendered"" : text.ToString());
");
            // Any other output is the rendered markup itself, so a failure shows what the input
            // carried instead.
            Assert.Equal("rendered", output);
        }

        [Fact]
        public void FlagProcessorWithoutFilter_SearchEditor_GetsTheDescriptionTexts()
        {
            // Texts is installed before the processor builds its editor, so the expected output
            // shows the description for flag 2 was resolved through the resource source rather
            // than left as its key.
            string output = Run(@"
    Daldalio.Adaxes.Web.Utils.GlobalResourceRetriever.Instance = new Texts();
    var editor = (Daldalio.Adaxes.Web.UI.Search.Controls.FlagSearchEditor)new Flags().SearchAdapter
      .CreateEditor(new ValueSearchContext(""example.com"", new[] { ""user"" }));
    Console.Write(editor.FlagDescriptions[2]);
");
            Assert.Equal("text of Strings,Disabled", output);
        }

        /// <summary>
        /// Returns what the compiled program writes to standard output. Exec fails the test first
        /// if either mcs or mono exits with a nonzero code.
        /// </summary>
        private static string Run(string body)
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 007's lies in
            // 007_DaldalioAdaxesWebUI/bin/<configuration>/net48 of the same tree, beside 003's and 019's.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // The first parent is the configuration folder, then bin, Security.Tests and tests, so
            // the fifth parent is the root of the tree.
            string root = testOutput.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
            // Reuses the test's own configuration name, so the program is built against 007's
            // output of the same configuration.
            string bin = Path.Combine(root, "007_DaldalioAdaxesWebUI", "bin", testOutput.Parent.Name, "net48");

            string dir = Directory.CreateTempSubdirectory("webui-controls").FullName;
            try
            {
                File.WriteAllText(Path.Combine(dir, "Program.cs"), Prologue + body + "  }\n}\n");
                // The same folder is given to mcs through -lib and to both processes as MONO_PATH,
                // so mono can load at run time the assemblies the program was compiled against.
                ConfiguratorSettingsTests.Exec("mcs", "-out:Program.exe -lib:\"" + bin + "\" -r:System.Web -r:System.Web.Extensions -r:Daldalio.Adaxes.Web.UI -r:Daldalio.Adaxes.Web Program.cs", dir, bin);
                return ConfiguratorSettingsTests.Exec("mono", "Program.exe", dir, bin);
            }
            finally
            {
                // The recursive delete also removes Program.exe and any other files left by a
                // failed step.
                Directory.Delete(dir, true);
            }
        }
    }
}
