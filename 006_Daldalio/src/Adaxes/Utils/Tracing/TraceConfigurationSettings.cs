/*
 * Turns an optional trace configuration element into fixed settings. A missing element means
 * tracing is off. The output path comes from the element, otherwise from the given default, and is
 * resolved against the application base directory.
 */
using System;
using System.IO;

namespace Daldalio.Adaxes.Utils.Tracing
{
	/// <summary>
	/// Wraps <see cref="TraceConfigurationElement"/> and returns default values
	/// if no configuration element is present.
	/// </summary>
	class TraceConfigurationSettings
	{
		public TraceConfigurationSettings(TraceConfigurationElement configElement, string defaultOutputFilePath)
		{
			this.enabled = configElement?.Enabled ?? false;
			var outputFilePath = configElement?.OutputFilePath;
			if (String.IsNullOrEmpty(outputFilePath))
				outputFilePath = defaultOutputFilePath;
			// When both the configured and the default path are empty, OutputFilePath stays null.
			if (!String.IsNullOrEmpty(outputFilePath))
				this.outputFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, outputFilePath);
		}

		public bool Enabled => this.enabled;

		public string OutputFilePath => this.outputFilePath;

		readonly bool enabled;
		readonly string outputFilePath;
	}
}
