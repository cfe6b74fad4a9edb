/*
 * Collects the details of one SMS send attempt for the trace log. The strategy, number and text
 * are fixed at construction, and an email or HTTP request and the response are filled in as
 * sending proceeds. The public record forwards every setter to a private operation object. That
 * same object is handed to the base record, so the base record holds the object the setters
 * change.
 */
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Utils;

internal class SmsTraceRecord : Tracing.TraceRecord
{
	private readonly SmsTraceOperation operation;

	public SmsTraceRecord(string strategy, string mobileNumber, string smsText)
		: this(new SmsTraceOperation(strategy, mobileNumber, smsText))
	{
	}

	private SmsTraceRecord(SmsTraceOperation operation)
			: base(operation)
	{
		this.operation = operation;
	}

	public void SetEmailRequest(string to, string from,
		string subject, string body)
	{
		operation.SetEmailRequest(to, from, subject, body);
	}

	public void SetHttpRequest(string method, string url,
		string[] headers, string body)
	{
		operation.SetHttpRequest(method, url, headers, body);
	}

	public void SetResponse(string response)
	{
		// A null response is ignored, so any response set earlier is kept.
		if (response != null)
		{
			operation.Response = response;
		}
	}

	private class SmsTraceOperation
	{
		private readonly string strategy;
		private readonly string mobileNumber;
		private readonly string smsText;

		private string to;
		private string from;
		private string subject;
		private string body;

		private string method;
		private string url;
		private string[] headers;

		public SmsTraceOperation(string strategy, string mobileNumber, string smsText)
		{
			this.strategy = strategy;
			this.mobileNumber = mobileNumber;
			this.smsText = smsText;
		}

		public string Response { get; set; }

		public void SetEmailRequest(string toArg, string fromArg,
			string subjectArg, string bodyArg)
		{
			to = toArg;
			from = fromArg;
			subject = subjectArg;
			body = bodyArg;
		}

		public void SetHttpRequest(string methodArg, string urlArg,
			string[] headersArg, string bodyArg)
		{
			method = methodArg;
			url = urlArg;
			headers = headersArg;
			// Both request setters write the same body field, so whichever is called last supplies
			// the Body line.
			body = bodyArg;
		}

		private static void AppendValue(StringBuilder result, string name, string value)
		{
			// Null values produce no line at all, so fields that were never set leave no entries.
			if (value == null)
			{
				return;
			}

			result.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", name, value);
			result.AppendLine();
		}

		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.AppendFormat(CultureInfo.InvariantCulture, "Send SMS via {0}", strategy);
			buf.AppendLine();
			buf.AppendFormat(CultureInfo.InvariantCulture, "Mobile number: {0}", mobileNumber);
			buf.AppendLine();
			buf.AppendFormat(CultureInfo.InvariantCulture, "SMS text: {0}", smsText);
			buf.AppendLine();

			// A null method means no HTTP request was recorded, so the email fields are printed.
			// For example, after SetHttpRequest("POST", url, ["X: 1"], body) the output has
			// Method, URL, a Headers: line with the header indented four spaces, then Body.
			if (method == null)
			{
				AppendValue(buf, "To", to);
				AppendValue(buf, "From", from);
				AppendValue(buf, "Subject", subject);
			}
			else
			{
				AppendValue(buf, "Method", method);
				AppendValue(buf, "URL", url);

				if (headers?.Length > 0)
				{
					buf.AppendLine("Headers:");
					foreach (string h in headers)
					{
						buf.Append("    ");
						buf.AppendLine(h);
					}
				}
			}

			AppendValue(buf, "Body", body);
			AppendValue(buf, "Response", Response);

			return buf.ToString();
		}
	}
}
