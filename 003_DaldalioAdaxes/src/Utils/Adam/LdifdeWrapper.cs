/*
 * Drives ldifde.exe to import or export an LDIF file against the host and port in
 * adamInstanceInfo. Callers set the mutable properties, then call Run, which turns them into one
 * argument string, starts the tool and throws LdifdeException when an error file appears or the
 * exit code is non-zero. Without a credential the tool runs hidden with its output piped back;
 * with one, it runs in a hidden cmd.exe console, the password is typed into that console window
 * through Win32 window messages, and the output is read from the tool's log file instead.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Daldalio.Adaxes.Utils.Adam
{
    public sealed class LdifdeWrapper
    {
        /// <summary>
        /// Both files are looked for in LogFileLocation, or in the current directory when it is
        /// empty.
        /// </summary>
        private const string ldifdeErrorFileName = "ldif.err";
        private const string ldifdeLogFileName = "ldif.log";

        private readonly AdamInstanceInfo adamInstanceInfo;
        /// <summary>
        /// Case-insensitive sets, so "cn" and "CN" collapse into one entry and reach the command
        /// line once.
        /// </summary>
        private readonly HashSet<string> excludedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> includedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private bool isImportMode;
        private string ldifFilePath;
        private string substitutionFrom;
        private string substitutionTo;
        private string logFileLocation;
        private NetworkCredential credential;
        private string baseObjectDN;
        private string searchFilter;
        private ADS_SCOPEENUM searchScope;
        private bool samLogicEnabled;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AttachConsole(uint dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool ReadConsoleOutputCharacter(IntPtr hConsoleOutput, StringBuilder lpCharacter, uint nLength, COORD dwReadCoord, out uint lpNumberOfCharsRead);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetConsoleScreenBufferInfo(IntPtr hConsoleOutput, out CONSOLE_SCREEN_BUFFER_INFO csbi);

        private struct COORD
        {
            public short X;
            public short Y;
        }

        private struct SMALL_RECT
        {
            public short Left;
            public short Top;
            public short Right;
            public short Bottom;
        }

        private struct CONSOLE_SCREEN_BUFFER_INFO
        {
            public COORD dwSize;
            public COORD dwCursorPosition;
            public short wAttributes;
            public SMALL_RECT srWindow;
            public COORD dwMaximumWindowSize;
        }

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        internal static readonly string[] CommonExcludeAttributes = new string[]
        {
            "cn",
            "whenCreated",
            "whenChanged",
            "uSNCreated",
            "uSNChanged",
            "name",
            "objectGuid",
            "objectCategory",
            "dSCorePropagationData",
            "dSASignature",
            "objectSid"
        };

        /// <summary>
        /// Host, port and binary directory are read from this object each time arguments or the
        /// tool path are built.
        /// </summary>
        public LdifdeWrapper(AdamInstanceInfo adamInstanceInfo)
        {
            if (adamInstanceInfo == null)
            {
                throw new ArgumentNullException(nameof(adamInstanceInfo));
            }

            this.adamInstanceInfo = adamInstanceInfo;
        }

        public bool IsImportMode
        {
            get { return this.isImportMode; }
            set { this.isImportMode = value; }
        }

        /// <summary>
        /// Required: BuildArguments throws InvalidOperationException when this is null or empty.
        /// </summary>
        public string LdifFilePath
        {
            get { return this.ldifFilePath; }
            set { this.ldifFilePath = value; }
        }

        /// <summary>
        /// The -c pair is emitted only when this is non-empty; an empty SubstitutionTo is then
        /// passed as an empty quoted string.
        /// </summary>
        public string SubstitutionFrom
        {
            get { return this.substitutionFrom; }
            set { this.substitutionFrom = value; }
        }

        public string SubstitutionTo
        {
            get { return this.substitutionTo; }
            set { this.substitutionTo = value; }
        }

        /// <summary>
        /// Passed to the tool with -j and also where Run and the interactive path look for ldif.err
        /// and ldif.log.
        /// </summary>
        public string LogFileLocation
        {
            get { return this.logFileLocation; }
            set { this.logFileLocation = value; }
        }

        /// <summary>
        /// A non-null credential switches Run to the interactive console path and adds the -b
        /// option.
        /// </summary>
        public NetworkCredential Credential
        {
            get { return this.credential; }
            set { this.credential = value; }
        }

        public string BaseObjectDN
        {
            get { return this.baseObjectDN; }
            set { this.baseObjectDN = value; }
        }

        public string SearchFilter
        {
            get { return this.searchFilter; }
            set { this.searchFilter = value; }
        }

        /// <summary>
        /// Only Base and OneLevel are mapped; every other value, the enum's default included, is
        /// sent as SubTree.
        /// </summary>
        public ADS_SCOPEENUM SearchScope
        {
            get { return this.searchScope; }
            set { this.searchScope = value; }
        }

        public bool SamLogicEnabled
        {
            set { this.samLogicEnabled = value; }
            get { return this.samLogicEnabled; }
        }

        /// <summary>
        /// The live sets are exposed for callers to fill; their contents are read when arguments
        /// are built, and only in export mode.
        /// </summary>
        public HashSet<string> ExcludedAttributes
        {
            get { return this.excludedAttributes; }
        }

        public HashSet<string> IncludedAttributes
        {
            get { return this.includedAttributes; }
        }

        /// <summary>
        /// Returns the tool's text output on success and throws LdifdeException otherwise;
        /// BuildArguments can also throw before anything is started.
        /// </summary>
        public string Run()
        {
            string logFull;

            if (!string.IsNullOrEmpty(this.logFileLocation))
            {
                logFull = Path.Combine(this.logFileLocation, ldifdeErrorFileName);
            }
            else
            {
                logFull = Path.Combine(".", ldifdeErrorFileName);
            }

            // A leftover error file is removed first so that its presence after the run can only
            // mean this run failed.
            if (File.Exists(logFull))
            {
                File.Delete(logFull);
            }

            var ldifdePath = GetLdifdePath();
            var arguments = BuildArguments();
            
            int exitCode;
            string output;
            
            if (this.Credential != null)
            {
                (exitCode, output) = ExecuteLdifdeInteractive(ldifdePath, arguments);
            }
            else
            {
                (exitCode, output) = ExecuteLdifdeDirect(ldifdePath, arguments);
            }

            // The error file is checked before the exit code, so its text becomes the exception
            // message; the interactive path's -1 never reaches the exit-code check because it is
            // set only when this same file exists.
            if (File.Exists(logFull))
            {
                using (StreamReader sr = new StreamReader(logFull))
                {
                    throw new LdifdeException(sr.ReadToEnd());
                }
            }
            
            // Reached by the direct path when the tool reports failure without leaving an error
            // file.
            if (exitCode != 0)
            {
                throw new LdifdeException(string.Format(CultureInfo.CurrentCulture,
                    Adsi.Resources.Strings.ErrorProcessFinishedCodeTemplate,
                    ldifdePath, exitCode));
            }
            
            return output;
        }

        private (int exitCode, string output) ExecuteLdifdeDirect(string ldifdePath, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(ldifdePath)
            {
                Arguments = arguments,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            }))
            {
                // Stderr is drained in the background while stdout is read, so neither pipe can
                // fill up and block the tool. Stdout still comes first in the result.
                var errorTask = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd() + errorTask.Result;

                // Both streams have already reached end of file here, so waiting cannot block on
                // full pipes and ExitCode is then readable.
                process.WaitForExit();

                return (process.ExitCode, output);
            }
        }

        /// <summary>
        /// cmd /k keeps the console open after ldifde ends, so the window is closed explicitly once
        /// the tool finishes; the exit code returned is synthesized from the error file, not read
        /// from any process.
        /// </summary>
        private (int exitCode, string output) ExecuteLdifdeInteractive(string ldifdePath, string arguments)
        {
            var processStartInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/k \"" + ldifdePath + " " + arguments + "\"",
                UseShellExecute = true, 
                CreateNoWindow = false, 
                WindowStyle = ProcessWindowStyle.Hidden
            };

            using (Process process = Process.Start(processStartInfo))
            {
                // 5000 attempts with a 100 ms pause allow about 500 seconds before
                // TimeoutException.
                var hWnd = WaitForMainWindow(process, 5000, 100);
                // The -b option carries "*" in place of the password, and the real password is
                // typed into the console window instead, so it never appears on the command line.
                WritePasswordToConsole(hWnd, this.credential.Password);

                // Every ldifde process started after the console is waited for, matched by name
                // and start time rather than by parentage.
                var prcss = Process.GetProcessesByName("ldifde").Where(p => p.StartTime > process.StartTime).ToList();

                foreach (var p in prcss)
                {
                    p.WaitForExit();
                    
                }
                // Closing comes after the waits so the tool can finish writing its log before the
                // console goes away.
                CloseProcessWindow(process, hWnd);
                

                // Output comes from the tool's log file because this console's text is not
                // captured; without the file a fixed resource message is returned.
                var logDirectory = string.IsNullOrEmpty(this.logFileLocation) ? "." : this.logFileLocation;
                var logFull = Path.Combine(logDirectory, ldifdeLogFileName );
                var logErr = Path.Combine(logDirectory, ldifdeErrorFileName);
                string output = string.Empty;
                if (File.Exists(logFull))
                {
                    using (StreamReader sr = new StreamReader(logFull))
                    {
                        output = sr.ReadToEnd();
                    }
                }
                else
                {
                    output = Strings.LdifUnableReadUutput;
                }

                // -1 marks failure when an error file exists, otherwise 0.
                return ( File.Exists(logErr) ? -1 : 0, output);
            }
        }

        /// <summary>
        /// Polls until a window belonging to the process appears, throwing TimeoutException after
        /// maxAttempts tries.
        /// </summary>
        private IntPtr WaitForMainWindow(Process process, int maxAttempts, int delayMs)
        {
            IntPtr hWnd = IntPtr.Zero;
            for (int i = 0; i < maxAttempts; i++)
            {
                hWnd = FindMainWindow(process.Id);
                if (hWnd != IntPtr.Zero) return hWnd;
                Thread.Sleep(delayMs);
            }
            throw new TimeoutException(Strings.LdifConsoleWindowNotFound);
            
        }

        /// <summary>
        /// Sends WM_CLOSE, gives the process 200 ms to exit, then kills it; nothing happens when no
        /// window handle was found.
        /// </summary>
        private static void CloseProcessWindow(Process process, IntPtr hWnd)
        {
            if (hWnd != IntPtr.Zero)
            {
                SendMessage(hWnd, 0x0010, 0, 0);
                process.WaitForExit(200); 
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Each character is posted as WM_CHAR with a 10 ms pause, then carriage return 13 submits
        /// the prompt; an 8-character password takes about 80 ms of pauses.
        /// </summary>
        private void WritePasswordToConsole(IntPtr hWnd, string password)
        {
            string text = password;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                SendMessage(hWnd, 0x0102, c, 0); 
                Thread.Sleep(10); 
            }
            SendMessage(hWnd, 0x0102, 13, 0); 
        }

        /// <summary>
        /// EnumWindows visits top-level windows; the first whose owning process id matches is kept
        /// and returning false stops the enumeration, so IntPtr.Zero means none was found yet.
        /// </summary>
        private IntPtr FindMainWindow(int processId)
        {
            IntPtr found = IntPtr.Zero;

            EnumWindows((hWnd, lParam) =>
            {
                GetWindowThreadProcessId(hWnd, out uint procId);
                if (procId == processId)
                {
                    found = hWnd;
                    return false;
                }
                return true;
            }, IntPtr.Zero);

            return found;
        }

        /// <summary>
        /// Shows the same command line Run would use, with "*" in place of any password; it throws
        /// like BuildArguments when no LDIF file is set.
        /// </summary>
        public string GetLaunchAppDisplayString()
        {
            string ldifdePath = GetLdifdePath();
            string arguments = BuildArguments();
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", ldifdePath, arguments);
        }

        /// <summary>
        /// Options are emitted in a fixed order, each followed by a space except the final -b
        /// group. Example: host srv, port 389, file C:\in.ldf in import mode gives -s "srv" -t
        /// "389" -f "C:\in.ldf" -i followed by a space.
        /// </summary>
        private string BuildArguments()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(CultureInfo.InvariantCulture, "-s \"{0}\" ", EscapeLdifdeArgument(adamInstanceInfo.Host));
            // The port is quoted but not escaped, unlike the string options.
            sb.AppendFormat(CultureInfo.InvariantCulture, "-t \"{0}\" ", adamInstanceInfo.Port);

            if (string.IsNullOrEmpty(this.ldifFilePath))
            {
                throw new InvalidOperationException(Strings.NoLdifFileSpecified);
            }

            sb.AppendFormat(CultureInfo.InvariantCulture, "-f \"{0}\" ", EscapeLdifdeArgument(this.ldifFilePath));

            if (!string.IsNullOrEmpty(this.substitutionFrom))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "-c \"{0}\" \"{1}\" ",
                        EscapeLdifdeArgument(this.substitutionFrom),
                        EscapeLdifdeArgument(this.substitutionTo));
            }

            if (!string.IsNullOrEmpty(this.logFileLocation))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "-j \"{0}\" ",
                    EscapeLdifdeArgument(this.logFileLocation));
            }

            // Import mode sends only -i, so every export option below is ignored even when set.
            if (this.isImportMode)
            {
                sb.Append("-i ");
            }
            else
            {
                if (!string.IsNullOrEmpty(this.baseObjectDN))
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "-d \"{0}\" ",
                        EscapeLdifdeArgument(this.baseObjectDN));
                }

                if (!string.IsNullOrEmpty(this.searchFilter))
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "-r \"{0}\" ",
                        EscapeLdifdeArgument(this.searchFilter));
                }

                string scope;
                if (this.searchScope == ADS_SCOPEENUM.ADS_SCOPE_BASE)
                {
                    scope = "Base";
                }
                else if (this.searchScope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                {
                    scope = "OneLevel";
                }
                else
                {
                    scope = "SubTree";
                }

                // The scope keyword is written without quotes since it is one of three fixed
                // words.
                sb.AppendFormat(CultureInfo.InvariantCulture, "-p {0} ", scope);

                if (this.samLogicEnabled)
                {
                    sb.Append("-m ");
                }

                // Names are joined with commas and unquoted, in the set's enumeration order.
                if (this.excludedAttributes.Count != 0)
                {
                    string[] items = new string[this.excludedAttributes.Count];
                    this.excludedAttributes.CopyTo(items);
                    sb.AppendFormat(CultureInfo.InvariantCulture, "-o {0} ", String.Join(",", items));
                }

                if (this.includedAttributes.Count != 0)
                {
                    string[] items = new string[this.includedAttributes.Count];
                    this.includedAttributes.CopyTo(items);
                    sb.AppendFormat(CultureInfo.InvariantCulture, "-l {0} ", String.Join(",", items));
                }
            }

            // "*" is passed as the password so that the interactive path can type the real one
            // into the console.
            if (credential != null)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture,
                        "-b \"{0}\" \"{1}\" \"{2}\"",
                        EscapeLdifdeArgument(this.credential.UserName),
                        EscapeLdifdeArgument(this.credential.Domain),
                        EscapeLdifdeArgument("*"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Prepares a value for use inside double quotes on a Windows command line: every quote
        /// becomes \" and backslashes are doubled only in a run that ends at a quote or at the end
        /// of the string. Null or empty input gives an empty string.
        /// </summary>
        private static string EscapeLdifdeArgument(string argument)
        {
            if (string.IsNullOrEmpty(argument))
            {
                return string.Empty;
            }

            StringBuilder shielded = new StringBuilder(argument.Length);

            bool lastBackslash = false;
            int len = argument.Length;

            // Scanning from the end lets a quote or the string's end decide how the backslashes
            // before it are written. Example: a\"b becomes a\\\"b, and C:\dir\ becomes C:\dir\\
            // while its first backslash stays single.
            for (int i = len - 1; i >= 0; i--)
            {
                char ch = argument[i];

                if ('\\' == ch)
                {
                    if (i == len - 1)
                    {
                        lastBackslash = true;
                    }
                }
                else if ('\"' == ch)
                {
                    lastBackslash = true;
                }
                else
                {
                    lastBackslash = false;
                }

                switch (ch)
                {
                case '\"':
                    shielded.Insert(0, "\\\"");
                    break;

                case '\\':
                    shielded.Insert(0, lastBackslash ? "\\\\" : "\\");
                    break;

                default:
                    shielded.Insert(0, ch);
                    break;
                }
            }

            return shielded.ToString();
        }

        /// <summary>
        /// On OS version 6.0 or later the bare file name is resolved through the process search
        /// path; older versions use the instance's binary directory.
        /// </summary>
        private string GetLdifdePath()
        {
            if (Environment.OSVersion.Version >= new Version(6, 0))
            {
                // Windows Vista +
                return "ldifde.exe";
            }
            else
            {
                return Path.Combine(adamInstanceInfo.BinDirectory, "ldifde.exe");
            }
        }
    }
}
