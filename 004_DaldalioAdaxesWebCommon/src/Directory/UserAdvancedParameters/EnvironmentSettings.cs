/*
 * Immutable record of environment values: terminal services initial program and working directory
 * strings, and three logon flags for client drives, client printers and defaulting to the main
 * printer. Values are stored as given without validation.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class EnvironmentSettings
	{
		private string terminalServicesInitialProgram;
		private string terminalServicesWorkDirectory;
		/// <summary>
		/// These three flags have no access modifier, so C# makes them private like the fields
		/// above. Only the constructor writes them.
		/// </summary>
		bool connectClientDrivesAtLogon;
		bool connectClientPrintersAtLogon;
		bool defaultToMainPrinter;

		public EnvironmentSettings(
			string terminalServicesInitialProgram,
			string terminalServicesWorkDirectory,
			bool connectClientDrivesAtLogon,
			bool connectClientPrintersAtLogon,
			bool defaultToMainPrinter )
		{
			this.terminalServicesInitialProgram = terminalServicesInitialProgram;
			this.terminalServicesWorkDirectory = terminalServicesWorkDirectory;
			this.connectClientDrivesAtLogon = connectClientDrivesAtLogon;
			this.connectClientPrintersAtLogon = connectClientPrintersAtLogon;
			this.defaultToMainPrinter = defaultToMainPrinter;
		}

		public string TerminalServicesInitialProgram
		{
			get
			{
				return this.terminalServicesInitialProgram;
			}
		}

		public string TerminalServicesWorkDirectory
		{
			get
			{
				return this.terminalServicesWorkDirectory;
			}
		}

		public bool ConnectClientDrivesAtLogon
		{
			get
			{
				return this.connectClientDrivesAtLogon;
			}
		}

		public bool ConnectClientPrintersAtLogon
		{
			get
			{
				return this.connectClientPrintersAtLogon;
			}
		}

		public bool DefaultToMainPrinter
		{
			get
			{
				return this.defaultToMainPrinter;
			}
		}
	}
}
