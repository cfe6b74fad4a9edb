/*
 * Checks internal settings code of the configurator's net48 executable by compiling a small C#
 * program with mcs and running it under Mono, inside xvfb-run when a test asks for a display. The
 * program is compiled without referencing the configurator. Instead, it loads the executable by
 * the path it gets as args[0] and reaches internal types and members by reflection. Each test
 * prints a short result that the test compares with a fixed string. Exec, also used by the web
 * interface tests, runs a tool and fails the test on a nonzero exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests.WebUIConfiguration
{
    /// <summary>
    /// The configurator's (005, net48) settings code, run under Mono: a small program, compiled with mcs,
    /// loads the configurator's assembly from its output and calls the internal classes by reflection.
    /// </summary>
    [Collection(ConfiguratorStartTests.Display)]
    public class ConfiguratorSettingsTests
    {
        /// <summary>
        /// Opens Main, which Run closes. The invariant culture keeps formatted dates, numbers and
        /// day names the same on any machine. T prefixes the controls namespace and, with
        /// throwOnError true, fails with an exception on a misspelled name instead of returning
        /// null.
        /// </summary>
        private const string Prologue = @"
using System; using System.Collections.Generic; using System.Globalization; using System.Reflection;
static class Program {
  const BindingFlags All = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
  static Type T(Assembly asm, string name) { return asm.GetType(""Daldalio.Adaxes.Web.UI.Configuration.Controls."" + name, true); }
  static void Main(string[] args) {
    System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
    Assembly asm = Assembly.LoadFrom(args[0]);
";

        [Fact]
        public void DnStringField_WithNoObjectTypes_IsSaved()
        {
            // A field whose stored parameters name no object types is loaded and saved back unchanged.
            string output = Run(@"
    Type translator = T(asm, ""SectionFieldParams.DnString.Translator"");
    object model = translator.GetMethod(""Translate"", All, null, new[] { typeof(Dictionary<string, string>) }, null)
      .Invoke(null, new object[] { new Dictionary<string, string> { { ""ldapFilter"", ""(cn=*)"" } } });
    var saved = (Dictionary<string, string>)translator.GetMethod(""Translate"", All, null, new[] { model.GetType() }, null)
      .Invoke(null, new[] { model });
    Console.Write(""["" + saved[""objectTypes""] + ""]"");
");
            // Indexing a missing key would throw KeyNotFoundException, make the program exit with
            // an error and fail Exec. The empty brackets therefore show that the key was saved
            // with an empty value.
            Assert.Equal("[]", output);
        }

        [Fact]
        public void LogonHours_RunEndingAtMidnight_EndsOnTheNextDay()
        {
            // Sunday 22:00 through all of Monday, and Friday 9:00-10:00 (UTC, week from Sunday).
            string output = Run(@"
    Type dataType = T(asm, ""PropertyEditors.LogonHours.ControlData"");
    object data = Activator.CreateInstance(dataType, true);
    var hours = new byte[21];
    hours[2] = 0xC0; hours[3] = hours[4] = hours[5] = 0xFF; hours[16] = 0x02;
    dataType.GetProperty(""WeekStart"", All).SetValue(data, DayOfWeek.Sunday, null);
    dataType.GetProperty(""DayOfWeekNames"", All).SetValue(data, CultureInfo.InvariantCulture.DateTimeFormat.DayNames, null);
    dataType.GetProperty(""DayOfWeekShortNames"", All).SetValue(data, CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames, null);
    dataType.GetProperty(""UtcHoursBytes"", All).SetValue(data, hours, null);
    dataType.GetProperty(""Is24H"", All).SetValue(data, true, null);
    Console.Write(T(asm, ""PropertyEditors.LogonHours.LogonHoursVisualizer"").GetMethod(""AsStringSmart"", All).Invoke(null, new[] { data }));
");
            // The 24-hour times come from Is24H set to true, and the short day names come from the
            // invariant culture's abbreviated names set on the data.
            Assert.Equal("Sun 22:00 - Tue 00:00, Fri 09:00-10:00", output);
        }

        [Fact]
        public void WithDefaults_KeyDifferingInCase_KeepsTheGivenValue()
        {
            // Stored parameters spell a key in another case than the defaults do.
            string output = Run(@"
    Type ext = asm.GetType(""Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers.SectionFieldsExtensions"", true);
    var data = new Dictionary<string, string> { { ""ldapfilter"", ""(cn=a*)"" } };
    var defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { ""ldapFilter"", """" }, { ""objectTypes"", ""user"" } };
    var result = (Dictionary<string, string>)ext.GetMethod(""WithDefaults"", All).Invoke(null, new object[] { data, defaults });
    Console.Write(result[""ldapFilter""] + "" "" + result[""objectTypes""]);
");
            // Only the defaults dictionary ignores case. "(cn=a*) user" shows the stored filter
            // won over the empty default, and objectTypes, absent from data, took its default.
            Assert.Equal("(cn=a*) user", output);
        }

        [Fact]
        public void SafeMove_FolderGivenByFullPath_MovesItsFiles()
        {
            // A configuration folder is moved aside to another full path, as the configurator does before replacing it.
            string output = Run(@"
    Type ops = asm.GetType(""Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager.FileOperations"", true);
    string src = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString(""N""));
    string dst = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString(""N""));
    System.IO.Directory.CreateDirectory(src);
    System.IO.File.WriteAllText(System.IO.Path.Combine(src, ""Web.config""), ""<configuration />"");
    try {
      ops.GetMethod(""SafeMove"", All).Invoke(null, new object[] { src, dst });
      Console.Write(System.IO.File.Exists(System.IO.Path.Combine(dst, ""Web.config"")) + "" "" + System.IO.Directory.Exists(src));
    } finally {
      if (System.IO.Directory.Exists(src)) System.IO.Directory.Delete(src, true);
      if (System.IO.Directory.Exists(dst)) System.IO.Directory.Delete(dst, true);
    }
");
            // "True False" means the file reached the destination and the source folder no longer
            // exists. The program's finally deletes both temporary folders in either case.
            Assert.Equal("True False", output);
        }

        [Fact]
        public void UtcTimeEditor_PlainTimeTypedOffUtc_IsShiftedOnce()
        {
            // 12:00 typed in the editable box in Berlin (UTC+1 in January) is 11:00 UTC.
            string output = Run(@"
    Environment.SetEnvironmentVariable(""TZ"", ""Europe/Berlin"");
    Type editorType = T(asm, ""PropertyEditors.UtcTime.UtcTimeLineEditor"");
    object editor = Activator.CreateInstance(editorType, true);
    object box = editorType.GetProperty(""ValueTextbox"", All).GetValue(editor, null);
    box.GetType().GetProperty(""ReadOnly"").SetValue(box, false, null);
    box.GetType().GetProperty(""Text"").SetValue(box, ""2024-01-15 12:00"", null);
    Console.Write(editorType.GetMethod(""GetDataFromControls"", All).Invoke(editor, null));
", display: true);
            // 12:00 in Berlin in January less one hour is 11:00 UTC; 10:00 would mean the offset
            // had been applied twice. This test passes display true, so the program runs under
            // xvfb-run.
            Assert.Equal("2024-01-15T11:00:00.0000000Z", output);
        }

        [Fact]
        public void SortableList_Sorted_RaisesReset()
        {
            // A grid bound to the list learns of a sort only through a reset.
            string output = Run(@"
    Type itemType = asm.GetType(""Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.PropListItem"", true);
    var list = (System.ComponentModel.IBindingList)Activator.CreateInstance(
      asm.GetType(""Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SortableList`1"", true).MakeGenericType(itemType), true);
    foreach (int orderNo in new[] { 2, 1 }) {
      object item = Activator.CreateInstance(itemType, true);
      itemType.GetProperty(""OrderNo"").SetValue(item, orderNo, null);
      list.Add(item);
    }
    string seen = """";
    list.ListChanged += (s, e) => seen += e.ListChangedType + "" "";
    list.ApplySort(System.ComponentModel.TypeDescriptor.GetProperties(itemType)[""OrderNo""], System.ComponentModel.ListSortDirection.Ascending);
    Console.Write(seen + itemType.GetProperty(""OrderNo"").GetValue(list[0], null));
");
            // Each event appends its type and a space, so "Reset 1" means ApplySort raised exactly
            // one event, a Reset, and the item with OrderNo 1 now comes first.
            Assert.Equal("Reset 1", output);
        }

        [Fact]
        public void AuthorizationSettings_CopyEdited_LeavesTheOriginalAsItWas()
        {
            // The copy's allowed users are changed after the copy is made.
            string output = Run(@"
    Type settingsType = asm.GetType(""Daldalio.Adaxes.Web.UI.Configuration.Settings.WebInterfaceAuthorizationSettings"", true);
    object original = Activator.CreateInstance(settingsType, new object[] { ""cfg"" });
    object copy = Activator.CreateInstance(settingsType, new object[] { ""cfg"" });
    ((List<string>)settingsType.GetProperty(""AllowUsers"").GetValue(original, null)).Add(""alice"");
    settingsType.GetMethod(""CopyTo"").Invoke(original, new[] { copy });
    ((List<string>)settingsType.GetProperty(""AllowUsers"").GetValue(copy, null)).Add(""bob"");
    Console.Write(string.Join("","", ((List<string>)settingsType.GetProperty(""AllowUsers"").GetValue(original, null)).ToArray()));
");
            // Only the name added before CopyTo appears in the original. So the copy holds its own
            // list, and adding to it does not reach the original's.
            Assert.Equal("alice", output);
        }

        /// <summary>
        /// Returns the program's standard output. With display true, the command becomes xvfb-run
        /// -a mono Program.exe "&lt;path&gt;", where -a lets xvfb-run pick a free display number.
        /// The quoted configurator path arrives as args[0], which Prologue loads.
        /// </summary>
        private static string Run(string body, bool display = false)
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 005's lies
            // in 005_DaldalioAdaxesWebUIConfiguration/bin/<configuration>/net48 of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five parents up from the net10.0 folder lead past the configuration folder, bin,
            // Security.Tests and tests to the root of the tree.
            string root = testOutput.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
            string configurator = Path.Combine(root, "005_DaldalioAdaxesWebUIConfiguration", "bin", testOutput.Parent.Name,
                "net48", "Daldalio.Adaxes.Web.UI.Configuration.exe");

            string dir = Directory.CreateTempSubdirectory("configurator-settings").FullName;
            try
            {
                File.WriteAllText(Path.Combine(dir, "Program.cs"), Prologue + body + "  }\n}\n");
                // Only framework assemblies are referenced, because the program finds the
                // configurator's types by reflection at run time.
                Exec("mcs", "-out:Program.exe Program.cs", dir);
                return Exec(display ? "xvfb-run" : "mono", (display ? "-a mono " : "") + "Program.exe \"" + configurator + "\"", dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs file with arguments in directory and returns its standard output. When monoPath is
        /// given, it becomes MONO_PATH for the child process.
        /// </summary>
        internal static string Exec(string file, string arguments, string directory, string? monoPath = null)
        {
            var startInfo = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = directory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            if (monoPath != null)
                startInfo.Environment["MONO_PATH"] = monoPath;
            using var process = Process.Start(startInfo)!;
            // Standard error is read in the background while standard output is read to its end.
            // Reading one stream after the other could block if the child filled the other pipe
            // and waited for it to drain.
            var standardError = process.StandardError.ReadToEndAsync();
            string standardOutput = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // A nonzero exit code fails the test with both streams as the message, which carries
            // compiler errors or the exception the program threw.
            Assert.True(process.ExitCode == 0, standardOutput + standardError.Result);
            return standardOutput;
        }
    }
}
