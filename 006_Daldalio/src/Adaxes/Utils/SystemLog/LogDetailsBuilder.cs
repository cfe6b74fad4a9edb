/*
 * Builds a multi-line details text by chaining calls: Summary starts it with a heading line, the
 * Add methods each append one line and return the same builder, and ToString returns everything
 * appended so far.
 */
using System.Text;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils.SystemLog
{
	/// <summary>
	/// A builder of a string containing details about something.
	/// </summary>
	sealed class LogDetailsBuilder
	{
		/// <summary>
		/// Private, so Summary is the only way to get an instance and every result starts with the
		/// heading line.
		/// </summary>
		private LogDetailsBuilder()
		{
		}

		public static LogDetailsBuilder Summary()
		{
			LogDetailsBuilder builder = new LogDetailsBuilder();
			builder.builder.Append(Strings.SummaryColon);
			builder.builder.AppendLine();
			return builder;
		}

		public LogDetailsBuilder AddItem(string name, object value)
		{
			// The name is indented by one tab and the value by two, with the value formatted in
			// the current culture: name "Count" and value 5 give "\tCount:\t\t5".
			this.builder.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, "\t{0}:\t\t{1}", name, value);
			this.builder.AppendLine();
			return this;
		}

		public LogDetailsBuilder AddStatus(string name, string status)
		{
			this.builder.Append(name);
			this.builder.Append(": ");
			this.builder.Append(status);
			this.builder.AppendLine();
			return this;
		}

		public LogDetailsBuilder AddLine()
		{
			builder.AppendLine();
			return this;
		}

		public LogDetailsBuilder AddLine(string text)
		{
			builder.AppendLine(text);
			return this;
		}

		public override string ToString()
		{
			return this.builder.ToString();
		}

		readonly StringBuilder builder = new StringBuilder();
	}
}
