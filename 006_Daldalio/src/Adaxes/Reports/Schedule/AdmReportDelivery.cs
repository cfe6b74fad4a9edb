/*
 * Holds a report's delivery settings (network file, email, and whether to skip empty documents),
 * serializes them to and from XML, and performs the delivery. ThrowIfCannotDeliver checks the
 * settings before any work is done. DeliverDocument then saves the document to a folder first and
 * emails it second, so that the saved file's path can be linked in the email body and offered as a
 * value. Paths, file names, subjects and bodies may contain value references, which are resolved
 * against the recipient and the custom values adm-ReportTitle and adm-ReportFile. Problems that
 * don't stop delivery go to the execution log, and a failure in one method doesn't prevent the
 * other from running.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Reports.Document;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;


namespace Daldalio.Adaxes.Reports.Schedule
{
	/// <summary class='implementation'>
	/// 	<para>Represents the document delivery options of the report.</para>
	/// </summary>
#pragma warning disable CS0618 // Type or member is obsolete
	[ComVisible(true)]
	public class AdmReportDelivery : AdmMarshalByRefObject, IReportDelivery,
		IAdmReportDelivery, IXmlSerializable
	{
		/// <summary>
		/// Null until the FileDelivery property is first read or ReadXml runs; the properties
		/// create these option objects on demand.
		/// </summary>
		private AdmReportDeliveryFile fileDelivery;
		private AdmReportDeliveryEmail emailDelivery;
		/// <summary>
		/// Initializes an instance.
		/// </summary>
		public AdmReportDelivery()
		{}
#pragma warning restore CS0618 // Type or member is obsolete
		///<summary>
		///Creates a new <see cref="IAdmReportDelivery"/> which is a copy of this instance.
		///</summary>
		///<returns>A copy of this <see cref="IAdmReportDelivery"/>.</returns>
		public IAdmReportDelivery Clone()
		{
			// MemberwiseClone copies doNotDeliverIfEmpty and both option references. The nested
			// options are then replaced below so the copy doesn't keep this instance's option
			// objects.
			AdmReportDelivery deliveryInfo = (AdmReportDelivery) MemberwiseClone();
			
			if (fileDelivery != null)
			{
				deliveryInfo.fileDelivery = fileDelivery.Clone();
			}

			if (emailDelivery != null)
			{
				deliveryInfo.emailDelivery = emailDelivery.Clone();
			}

			return deliveryInfo;
		}

		///<summary>
		///Gets the file delivery option.
		///</summary>
		public IAdmReportDeliveryFile FileDelivery
		{
			// Lazily creates default file options, so callers and WriteXml never see null.
			get { return fileDelivery ?? (fileDelivery = new AdmReportDeliveryFile()); }
		}

		///<summary>
		///Gets the email delivery option.
		///</summary>
		public IAdmReportDeliveryEmail EmailDelivery
		{
			get { return emailDelivery ?? (emailDelivery = new AdmReportDeliveryEmail()); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to skip delivery if
		/// the generated document is empty.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the document shall not be delivered if it's empty;
		/// otherwise, <b>false</b>.
		/// </returns>
		public bool DoNotDeliverIfEmpty
		{
			get { return doNotDeliverIfEmpty; }
			set { doNotDeliverIfEmpty = value; }
		}

		/// <summary>
		/// Gets XML schema for the current XML representation of the object.
		/// Always returns null.
		/// </summary>
		/// <returns>
		/// Always <b>null</b>.
		/// </returns>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		///  Deserializes the report delivery information from XML.
		/// </summary>
		/// <param name="reader">An <see cref='XmlReader'/> positioned on
		/// an element which contains report delivery information.</param>
		/// <exception cref="System.ArgumentNullException"> <paramref name="reader"/>
		/// is <b>null</b></exception>
		/// <exception cref="System.ArgumentException"> <paramref name="reader"/> is
		/// not positioned on an element node.</exception>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			// A missing attribute reads as true, matching the field's default.
			doNotDeliverIfEmpty = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeNotDeliverIfEmpty, null, true);

			fileDelivery = new AdmReportDeliveryFile();
			// ReadToDescendant moves to the file element inside the current element. If the
			// element is absent, the default options created above are kept.
			if (reader.ReadToDescendant(xmlElementFileDelivery))
			{
				fileDelivery.ReadXml(reader);
			}

			emailDelivery = new AdmReportDeliveryEmail();
			// The email element is read only when the reader is now positioned on it, after the
			// file element has been consumed. This mirrors WriteXml, which writes the file element
			// before the email element.
			if (string.Compare(reader.Name, XmlElementEmailDelivery,
				StringComparison.OrdinalIgnoreCase) == 0)
			{
				emailDelivery.ReadXml(reader);
			}

			// Advances the reader one node past where the nested reads left it.
			reader.Read();
		}

		/// <summary>
		///  Serializes the report delivery information into XML.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> used serialize this
		/// instance into.
		/// </param>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Attributes must be written before the child elements, because an XmlWriter can't add
			// attributes to an element once content has started.
			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeNotDeliverIfEmpty, null,
				doNotDeliverIfEmpty);

			// Going through the FileDelivery and EmailDelivery properties rather than the fields
			// means both elements are always written, with defaults if the options were never set.
			writer.WriteStartElement(xmlElementFileDelivery);
			((IXmlSerializable) FileDelivery).WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement(XmlElementEmailDelivery);
			((IXmlSerializable) EmailDelivery).WriteXml(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Verify whether a specified delivery parameters allow
		/// a report document be delivered to a specified user.
		/// </summary>
		/// <param name="deliveryInfo">Delivery parameters to verify.
		/// Any delivery methods must be enabled.</param>
		/// <param name="recipient">A user object to deliver a report to.</param>
		public static void ThrowIfCannotDeliver(IAdmReportDelivery deliveryInfo, IAdmObject recipient)
		{
			if (deliveryInfo == null)
			{
				throw new ArgumentNullException("deliveryInfo");
			}

			// Throws when neither method is enabled; otherwise at least one of the checks below
			// applies.
			if (!deliveryInfo.FileDelivery.Enabled && !deliveryInfo.EmailDelivery.Enabled)
			{
				throw new DirectoryComException(ReportStrings.ErrorNoDeliveryMethodsEnabled,
					ComHresult.FromWin32(Win32Error.ERROR_DS_UNWILLING_TO_PERFORM));
			}

			string fileDeliveryErrorMessage = null;

			if (deliveryInfo.FileDelivery.Enabled)
			{
				bool networkPathNotSpecified = string.IsNullOrEmpty(deliveryInfo.FileDelivery.NetworkPath);
				bool fileNameNotSpecified = string.IsNullOrEmpty(deliveryInfo.FileDelivery.FileName);

				// A usable file configuration is enough to pass: the method returns without
				// checking email at all.
				if (!networkPathNotSpecified && !fileNameNotSpecified)
				{
					return;
				}

				if (networkPathNotSpecified)
				{
					fileDeliveryErrorMessage = ReportStrings.ErrorCannotDeliverDocNetworkPathNotSpecified;
				}
				else
				{
					fileDeliveryErrorMessage = ReportStrings.ErrorCannotDeliverDocFilenameNotSpecified;
				}
			}

			string emailDeliveryErrorMessage = null;

			// Reached only when file delivery is disabled or misconfigured. A recipient with a
			// non-empty mail attribute is then enough to pass, even if the file settings are
			// incomplete.
			if (deliveryInfo.EmailDelivery.Enabled)
			{
				// The recipient is required only when email delivery has to be checked.
				if (recipient == null)
				{
					throw new ArgumentNullException("recipient");
				}

				string email = AdsiHelper.GetAttributeValue<string>(recipient, "mail", null, false);

				if (!string.IsNullOrEmpty(email))
				{
					return;
				}

				emailDeliveryErrorMessage = ReportStrings.ErrorCannotDeliverDocNoEmail;
			}

			if (string.IsNullOrEmpty(fileDeliveryErrorMessage) && string.IsNullOrEmpty(emailDeliveryErrorMessage))
			{
				return;
			}

			// When both checks fail the messages are joined email first, e.g. "<no email message>
			// <no file name message>".
			string errorMessage = emailDeliveryErrorMessage;
			if (!string.IsNullOrEmpty(fileDeliveryErrorMessage))
			{
				if (string.IsNullOrEmpty(errorMessage))
				{
					errorMessage = fileDeliveryErrorMessage;
				}
				else
				{
					errorMessage = errorMessage + " " + fileDeliveryErrorMessage;
				}
			}

			throw new DirectoryComException(errorMessage, ComHresult.FromWin32(Win32Error.ERROR_DS_UNWILLING_TO_PERFORM));
		}

		/// <summary>
		/// Delivers report documents via specified delivery method.
		/// </summary>
		/// <param name="deliveryInfo">Delivery parameters.</param>
		/// <param name="documentBytes"> Document binary content.</param>
		/// <param name="docType"> Document type.</param>
		/// <param name="recipient"> Recipient user.</param> 
        /// <param name="reportTitle">Report that produced the document being delivered.</param>
		/// <param name="documentIsEmpty">Deliver the document even if it is empty.</param>
		/// <param name="updateDeliveryInfo">Whether to update output delivery's info 
		/// (i.e. email-based custom message subject and message body).</param>
		/// <param name="log">Log to record information about actually occured delivery.</param>
		public static void DeliverDocument(IAdmReportDelivery deliveryInfo, byte[] documentBytes,
			ADM_REPORTDOCUMENTTYPE_ENUM docType, IAdmTop recipient, string reportTitle,
			bool documentIsEmpty, bool updateDeliveryInfo, IAdmExecutionLogEntryCollection log)
		{
			if (deliveryInfo == null)
			{
				throw new ArgumentNullException("deliveryInfo");
			}

			if (recipient == null)
			{
				throw new ArgumentNullException("recipient");
			}

			if (log == null)
			{
				throw new ArgumentNullException("log");
			}

			// Skipping an empty document is logged as an information entry, not treated as an
			// error.
			if (deliveryInfo.DoNotDeliverIfEmpty && documentIsEmpty)
			{
				string logMsg = ReportStrings.NoDeliveryEmptyDocument;

				AdmExecutionLogEntry entry = new AdmExecutionLogEntry(1,
					MessageType.Information, logMsg, null);
				log.Add(entry);
				return;
			}

			Exception fileDeliveryException = null;
			// Stays empty if file delivery is disabled or fails. It is passed to the email step,
			// which then marks the file link as not available.
			string deliveredFile = string.Empty;
			if (deliveryInfo.FileDelivery.Enabled)
			{
				try
				{
					// Each method is wrapped separately so that a file failure still lets the
					// email be sent, and the other way round.
					deliveredFile = DeliverDocumentToFile(deliveryInfo.FileDelivery, documentBytes,
						recipient, reportTitle, log, updateDeliveryInfo);
				}
				catch (Exception e)
				{
					fileDeliveryException = e;
				}
			}

			Exception emailDeliveryException = null;
			if (deliveryInfo.EmailDelivery.Enabled)
			{
				try
				{
					DeliverDocumentToEmail(deliveryInfo.EmailDelivery, documentBytes, docType,
						recipient,  reportTitle, deliveredFile, log, updateDeliveryInfo);
				}
				catch (Exception e)
				{
					emailDeliveryException = e;
				}
			}

			if (fileDeliveryException != null || emailDeliveryException != null)
			{
				Exception generalException;
				string generalErrorMessage;
				Exception detailedException = null;
				string detailedErrorMessage = null;
				// When both fail, the email exception is the one thrown (with the original as
				// inner exception), and the file failure is only written to the log with its
				// HRESULT.
				if (fileDeliveryException != null && emailDeliveryException != null)
				{
					generalException = emailDeliveryException;
					generalErrorMessage = ReportStrings.ReportDocumentEmailDeliveryFailed;
					detailedException = fileDeliveryException;
					detailedErrorMessage = ReportStrings.ReportDocumentFileDeliveryFailed;
				}
				else if (fileDeliveryException != null)
				{
					generalException = fileDeliveryException;
					generalErrorMessage = ReportStrings.ReportDocumentFileDeliveryFailed;
				}
				else
				{
					generalException = emailDeliveryException;
					generalErrorMessage = ReportStrings.ReportDocumentEmailDeliveryFailed;
				}

				if (detailedException != null)
				{
					string logMsg = detailedErrorMessage + " " + detailedException.Message;

					AdmExecutionLogEntry entry = new AdmExecutionLogEntry(
						ExceptionHelper.ExtractHResult(detailedException),
						MessageType.Error, logMsg, null);
					log.Add(entry);
				}

				if (generalException != null)
				{
					throw new InvalidOperationException(generalErrorMessage + " " + generalException.Message, generalException);
				}
			}
		}

		private static void DeliverDocumentToEmail(IAdmReportDeliveryEmail deliveryInfo, byte[] documentBytes,
			ADM_REPORTDOCUMENTTYPE_ENUM docType, IAdmTop recipient, string reportTitle,
			string reportFile, IAdmExecutionLogEntryCollection log, bool updateDeliveryInfo)
		{
			string email;
			try
			{
				// Reads the recipient's mail attribute through ADSI. A "no such object" COM error
				// is turned into the same "no email" message ThrowIfCannotDeliver uses; any other
				// COM error propagates unchanged.
				email = (string) (((IADs) (recipient)).Get("mail"));
			}
			catch (COMException comE)
			{
				if (comE.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT))
				{
					throw new DirectoryComException(ReportStrings.ErrorCannotDeliverDocNoEmail, comE.ErrorCode);
				}

				throw;
			}

			string subject = string.Empty;
			string body = string.Empty;

			if (deliveryInfo.UseCustomSubjectAndBody)
			{
				// The custom values let templates refer to the report title and the saved file's
				// full path; reportFile is empty when no file was written.
				CustomPropertyValueRetriever dataRetriever = CreateValueReferenceDataRetriever(reportTitle, reportFile);

				if (!string.IsNullOrEmpty(deliveryInfo.CustomSubject))
				{
					// Subject values are never HTML-escaped. If the custom subject is empty, the
					// subject stays an empty string.
					subject = ResolveValueReferences(deliveryInfo.CustomSubject,
						recipient, dataRetriever, false, log);
					// Writing the resolved text back replaces the template in the caller's options
					// with its resolved form.
					if (updateDeliveryInfo)
					{
						deliveryInfo.CustomSubject = subject;
					}
				}

				if (!string.IsNullOrEmpty(deliveryInfo.CustomBody))
				{
					// Values substituted into the body are HTML-encoded only when the email is
					// HTML. The template's own markup is left as it is.
					body = ResolveValueReferences(deliveryInfo.CustomBody,
						recipient, dataRetriever, deliveryInfo.FormatAsHtml, log);
					if (updateDeliveryInfo)
					{
						deliveryInfo.CustomBody = body;
					}
				}
			}
			else
			{
				// Without custom text, the subject comes from a localized template filled with the
				// report title, and the body is generated.
				subject = string.Format(CultureInfo.CurrentCulture,
					ReportStrings.ReportEmailSubjectTemplate, reportTitle);

				body = BuildEmailBody(deliveryInfo, documentBytes, docType, recipient,
					reportTitle, reportFile, log);
			}

			string textBody = null;
			string htmlBody = null;
			// Exactly one of textBody and htmlBody is non-null, so the mailer receives a single
			// body format.
			if (deliveryInfo.FormatAsHtml)
			{
				htmlBody = body;
			}
			else
			{
				textBody = body;
			}

			if (deliveryInfo.AttachFile)
			{
				// The attachment is named from the report title, not from the saved file's name.
				MailAttachment attachment = CreateEmailAttachment(documentBytes, reportTitle,
					docType, deliveryInfo.ZipAttachedFile);

				IMailer mailer = MailerFactory.Instance.Create();

				MailMessage message = new MailMessage();
				message.To = email;
				message.Subject = subject;
				message.TextBody = textBody;
				message.HtmlBody = htmlBody;
				message.Attachments = new [] { attachment };

				mailer.Send(message);
			}
			else
			{
				IMailer mailer = MailerFactory.Instance.Create();

				mailer.Send(email, subject, textBody, htmlBody, null);
			}
		}

		private static string BuildEmailBody(IAdmReportDeliveryEmail deliveryInfo, byte[] documentBytes,
			ADM_REPORTDOCUMENTTYPE_ENUM docType, IAdmTop recipient, string reportTitle,
			string reportFile, IAdmExecutionLogEntryCollection log)
		{
			// An HTML document is only embedded as the entire email body, with no greeting or
			// footer. This requires an HTML email; a text email instead gets an error string as
			// its body, and the problem is logged.
			if (deliveryInfo.EmbedIntoEmailBody &&
					docType == ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML)
			{
				if (!deliveryInfo.FormatAsHtml)
				{
					string msg = ReportStrings.ErrorHtmlDocumentCannotBeEmberredIntoTextEmail;

					log.Add(new AdmExecutionLogEntry(-2147467259, MessageType.Error, msg,
						string.Empty));

					return BuildEmailBodyErrorString(msg, deliveryInfo.FormatAsHtml);
				}

				string body = Encoding.UTF8.GetString(documentBytes);

				return body;
			}

			// The generated body is built in order: optional font span, greeting, embedded CSV or
			// error, attachment note, file link note, separator and do-not-reply footer, then the
			// closing span.
			StringBuilder bodyBuilder = new StringBuilder();

			bool closeFontSpan = false;
			if (deliveryInfo.FormatAsHtml)
			{
				// The font is read from the report general settings. If it is empty, no span is
				// opened, and closeFontSpan keeps the closing tag in step with it.
				string font = GetEmailBodyFont();
				if (!string.IsNullOrEmpty(font))
				{
					bodyBuilder.AppendFormat(CultureInfo.InvariantCulture,
						"<span style=\"font-family:{0}\">", font);
					closeFontSpan = true;
				}
			}

			string greeting = BuildGreeting(recipient);

			bodyBuilder.Append(greeting);
			InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
			InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);

			if (deliveryInfo.EmbedIntoEmailBody)
			{
				// Only CSV documents can be embedded alongside the generated text. Other types get
				// a logged error and an inline error message, while the rest of the email is still
				// built.
				if (docType == ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV)
				{
					string intro = string.Format(CultureInfo.CurrentCulture,
						ReportStrings.ReportEmailEmbeddedDocIntroTemplate, reportTitle);
					bodyBuilder.Append(intro);
					InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);

					if (!deliveryInfo.FormatAsHtml)
					{
						// Text emails get an extra blank line before the CSV; in HTML the pre
						// block already starts on its own line.
						InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
					}

					// In HTML, the CSV is HTML-encoded and wrapped in pre.
					string csvDoc = Encoding.UTF8.GetString(documentBytes);
					bodyBuilder.Append(deliveryInfo.FormatAsHtml ?
						"<pre>" + WebUtility.HtmlEncode(csvDoc) + "</pre>" : csvDoc);
				}
				else
				{
					string msg = string.Format(CultureInfo.CurrentCulture,
						ReportStrings.ErrorDocumentCannotBeEmberredIntoEmailBodyTemplate,
						AdmReportDocument.GetTypeText(docType));

					log.Add(new AdmExecutionLogEntry(-2147467259, MessageType.Error, msg,
						string.Empty));

					bodyBuilder.Append(BuildEmailBodyErrorString(msg, deliveryInfo.FormatAsHtml));
				}

				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
			}

			if (deliveryInfo.AttachFile)
			{
				// Chooses the note wording for a zipped or a plain attachment, filled with the
				// document type's display text.
				string format = deliveryInfo.ZipAttachedFile ?
					ReportStrings.ReportAttachedAsZippedFileTemplate :
					ReportStrings.ReportAttachedAsFileTemplate;

				string attachedNote = string.Format(CultureInfo.CurrentCulture,
					format, AdmReportDocument.GetTypeText(docType));

				bodyBuilder.Append(attachedNote);
				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
			}

			if (deliveryInfo.IncludeFileLink)
			{
				// The wording changes to "also located at" when the file is attached as well as
				// linked.
				string notePattern = deliveryInfo.AttachFile ?
					ReportStrings.ReportFileIsAlsoLocatedAtTemplate :
					ReportStrings.ReportFileIsLocatedAtTemplate;

				string fileNoteLabel;
				// An empty path means no file was saved, for example because file delivery was off
				// or failed. The label then reads not available (in red for HTML) and the missing
				// link is logged as an error.
				if (string.IsNullOrEmpty(reportFile))
				{
					if (deliveryInfo.FormatAsHtml)
					{
						fileNoteLabel = string.Format(CultureInfo.InvariantCulture,
							"&nbsp;<span style=\"color:red\">{0}</span>", Strings.NotAvailable);
					}
					else
					{
						fileNoteLabel = Strings.NotAvailable;
					}

					log.Add(new AdmExecutionLogEntry(-2147467259, MessageType.Error,
						ReportStrings.ErrorCannotInsertDocumentLinkPathEmpty,
						string.Empty));
				}
				else if (deliveryInfo.FormatAsHtml)
				{
					fileNoteLabel = string.Format(CultureInfo.InvariantCulture,
						"<a href=\"file:///{0}\" target=\"_blank\">{0}</a>", reportFile);
				}
				else
				{
					fileNoteLabel = reportFile;
				}

				string fileNote = string.Format(CultureInfo.CurrentCulture,
					notePattern, fileNoteLabel);

				bodyBuilder.Append(fileNote);
				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
			}

			if (deliveryInfo.FormatAsHtml)
			{
				// HTML footer: a light horizontal rule followed by the do-not-reply notice in
				// grey.
				bodyBuilder.AppendLine("<br /><hr style=\"background: #ddd; color: #ddd; " +
					"clear: both; border: none; height: .1em;\" /><br />");

				bodyBuilder.AppendFormat(CultureInfo.InvariantCulture, "<span style=\"color:grey\">{0}</span><br />", ReportStrings.DoNotReplyToEmail);
			}
			else
			{
				InsertLineBreak(bodyBuilder, deliveryInfo.FormatAsHtml);
				bodyBuilder.AppendLine("-----------------------------------");
				bodyBuilder.Append(ReportStrings.DoNotReplyToEmail);
			}

			if (closeFontSpan)
			{
				bodyBuilder.Append("</span>");
			}

			string emailBody = bodyBuilder.ToString();

			return emailBody;
		}

		private static string DeliverDocumentToFile(IAdmReportDeliveryFile deliveryInfo, byte[] documentBytes,
			IAdmTop recipient, string reportTitle, IAdmExecutionLogEntryCollection log, bool updateDeliveryInfo)
		{
			// adm-ReportFile is empty here because the file's final path isn't known until it has
			// been written.
			CustomPropertyValueRetriever dataRetriever = CreateValueReferenceDataRetriever(reportTitle,
				string.Empty);

			string networkPath = deliveryInfo.NetworkPath;
			if (!string.IsNullOrEmpty(networkPath))
			{
				// Strings with value references are resolved and trimmed. Plain strings only have
				// "%%" collapsed to "%", e.g. "Sales%%Q1.csv" becomes "Sales%Q1.csv".
				if (ValueReferenceExpression.ContainsValueReferences(networkPath))
				{
					networkPath = ResolveValueReferences(networkPath, recipient,
						dataRetriever, false, log).Trim();
				}
				else
				{
					networkPath = networkPath.Replace("%%", "%");
				}
			}

			string fileName = deliveryInfo.FileName;
			if (!string.IsNullOrEmpty(fileName))
			{
				if (ValueReferenceExpression.ContainsValueReferences(fileName))
				{
					fileName = ResolveValueReferences(fileName, recipient,
						dataRetriever, false, log).Trim();
				}
				else
				{
					fileName = fileName.Replace("%%", "%");
				}
			}

			// Sanitizing happens after resolution, so characters coming from resolved values are
			// replaced too. The network path isn't sanitized; it is only checked below.
			fileName = GetSafeFileName(fileName);

			if (string.IsNullOrEmpty(networkPath))
			{
				throw new InvalidOperationException(Strings.ErrorNetworkPathIsEmpty);
			}

			if (networkPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorNetworkPathContainsInvalidCharsTemplate, networkPath));
			}

			if (string.IsNullOrEmpty(fileName))
			{
				throw new InvalidOperationException(Strings.ErrorFileNameIsEmpty);
			}

			if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorFileNameContainsInvalidCharsTemplate, fileName));
			}

			// The target folder must already exist; it is never created.
			DirectoryInfo directory = new DirectoryInfo(networkPath);
			if (!directory.Exists)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorNetworkPathNotExistsTemplate, networkPath));
			}

			string fullPath = Path.Combine(networkPath, fileName);

			FileInfo file = new FileInfo(fullPath);

			if (file.Exists)
			{
				// Decides what happens when a file with that name already exists in the folder.
				switch (deliveryInfo.OverwriteOptions)
				{
					case ADM_FILEOVERWRITEOPTIONS_ENUM.ADM_FILEOVERWRITEOPTIONS_OVERWRITE:
						break;

					// Nothing is written. The existing file's path is still returned, so the email
					// can link to it.
					case ADM_FILEOVERWRITEOPTIONS_ENUM.ADM_FILEOVERWRITEOPTIONS_DONTSAVE:
						log.Add(new AdmExecutionLogEntry(1,
							MessageType.Information,
							ReportStrings.DocumentNotSavedAsItAlreadyExists, string.Empty));
						return fullPath;

					case ADM_FILEOVERWRITEOPTIONS_ENUM.ADM_FILEOVERWRITEOPTIONS_INCREMENTFILENAME:
						// Switches to the first free numbered name in the same folder.
						file = GenerateUniqueFileName(networkPath, fileName);
						break;

					default:
						throw new ArgumentOutOfRangeException(ReportStrings.ErrorUnknownFileOverwritePolicy);
				}
			}

			// Records the final folder and name, including any number added, in the caller's
			// options.
			if (updateDeliveryInfo)
			{
				deliveryInfo.NetworkPath = file.DirectoryName;
				deliveryInfo.FileName = file.Name;
			}

			// FileInfo.Create creates the file or truncates an existing one, which is how the
			// overwrite option takes effect.
			using (FileStream stream = file.Create())
			{
				stream.Write(documentBytes, 0, documentBytes.Length);
			}

			// Returns the absolute path, which becomes adm-ReportFile and the link target in the
			// email step.
			return file.FullName;
		}

		private static string BuildEmailBodyErrorString(string msg, bool formatForHtml)
		{
			if (formatForHtml)
			{
				// HTML error text is shown in dark red; plain text uses a localized error
				// template.
				return "<font color=\"#C80000\">" + msg + "</font>";
			}

			return string.Format(CultureInfo.CurrentCulture,
				ReportStrings.ErrorReportEmailErrorTemplate, msg);
		}

		private static string BuildGreeting(IAdmTop recipient)
		{
			// Uses the given name when it is present and non-empty; otherwise falls back to the
			// object's formatted name.
			string firstName = AdsiHelper.GetAttributeValue<string>((IAdmObject) recipient,
				"givenName", string.Empty, false);
			if (string.IsNullOrEmpty(firstName))
			{
				firstName = ObjectNameHelper.GetObjectName((IADs) recipient, ObjectNameFormattingOptions.None);
			}

			string greeting = string.Format(CultureInfo.CurrentCulture,
				ReportStrings.ReportEmailGreetingTemplate, firstName);

			return greeting;
		}

		/// <summary>
		/// Emits an HTML break tag or a platform newline, matching the body format.
		/// </summary>
		private static void InsertLineBreak(StringBuilder sb, bool formatAsHtml)
		{
			if (formatAsHtml)
			{
				sb.Append("<br />");
			}
			else
			{
				sb.AppendLine();
			}
		}

		private static string GetEmailBodyFont()
		{
			// Binds to the reports root container for every call; its FontName setting is used for
			// the HTML body font.
			IAdmReportDocumentGeneralSettings generalSettings = (IAdmReportDocumentGeneralSettings)
				AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ReportsRoot"), null, false, null);

			return generalSettings.FontName;
		}

		private static CustomPropertyValueRetriever CreateValueReferenceDataRetriever(
			string reportTitle, string reportFile)
		{
			// Registers the two custom values that templates can reference alongside the
			// recipient's own properties.
			CustomPropertyValueRetriever dataRetriever = new CustomPropertyValueRetriever();
			dataRetriever.AddCustomValue("adm-ReportTitle", reportTitle);
			dataRetriever.AddCustomValue("adm-ReportFile", reportFile);

			return dataRetriever;
		}

		private static string ResolveValueReferences(string template, IAdmTop recipient,
			CustomPropertyValueRetriever dataRetriever, bool escapeValuesForHtml, IAdmExecutionLogEntryCollection log)
		{
			ValueReferencesHelper resolver = new ValueReferencesHelper(
				Strings.MessageInvalidValRefTemplate,
				Strings.MessageInvalidValRefsTemplate,
				Strings.MessageResolvedEmptyStrTemplate);

			// Property values come from the recipient object, the custom values come from
			// dataRetriever, and attribute aliases come from the shared alias cache.
			ResolveValueReferenceContext context = new AdmObjectResolveValueReferenceContextBuilder((IAdmObject) recipient)
				.SetCustomValueRetriever(dataRetriever)
				.SetAliasResolver(new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases()))
				.SetValueFormatter(new ReportDeliveryDataFormatter() { EscapeValuesForHtml = escapeValuesForHtml })
				.BuildResult();

			string resolvedTemplate = resolver.ResolveValueReference(template, context);

			// Resolution problems such as invalid references or values that resolved to empty
			// strings are logged as warnings; the partly resolved text is still returned.
			if (resolver.Warnings != null)
			{
				foreach (string warning in resolver.Warnings)
				{
					AdmExecutionLogEntry entry = new AdmExecutionLogEntry(1,
						MessageType.Warning, warning, null);
					log.Add(entry);
				}
			}

			return resolvedTemplate;
		}

		/// <summary>
		/// A formatter that can HTML-encode each substituted value, so recipient data can't inject
		/// markup into an HTML body.
		/// </summary>
		private class ReportDeliveryDataFormatter : Utils.ValueReferences.PropertyValueFormatter
		{
			private bool escapeValuesForHtml;

			public override string ConvertToString(string propertyName, object val,
				IPropertySyntaxDetector syntaxDetector)
			{
				string s = base.ConvertToString(propertyName, val, syntaxDetector);

				// Null or empty values are returned unchanged.
				if (EscapeValuesForHtml && !string.IsNullOrEmpty(s))
				{
					s = WebUtility.HtmlEncode(s);
				}

				return s;
			}

			public bool EscapeValuesForHtml
			{
				get { return escapeValuesForHtml; }
				set { escapeValuesForHtml = value; }
			}
		}

		private static MailAttachment CreateEmailAttachment(byte[] documentBytes, string documentTitle,
			ADM_REPORTDOCUMENTTYPE_ENUM docType, bool zip)
		{
			// Example: the title "Sales: Q1" with a csv extension becomes "Sales_ Q1.csv", or
			// "Sales_ Q1.zip" when zipped.
			string safeFileName = GetSafeFileName(documentTitle);
			string docExt = AdmReportDocument.GetFileExtension(docType);
			string attachedFileExt = zip ? "zip" : docExt;
			string attachedFileName = safeFileName + "." + attachedFileExt;

			if (zip)
			{
				using (MemoryStream zippedDocStream = new MemoryStream())
				{
					using (ZipOutputStream zipStream = new ZipOutputStream(zippedDocStream))
					{
						// Compression level 6 on SharpZipLib's 0 to 9 scale.
						zipStream.SetLevel(6);

						// The archive holds a single entry named with the document's own extension
						// and stamped with the current local time.
						ZipEntry entry = new ZipEntry(ZipEntry.CleanName(safeFileName + "." + docExt))
						{
							DateTime = DateTime.Now,
						};

						zipStream.PutNextEntry(entry);

						zipStream.Write(documentBytes, 0, documentBytes.Length);
						// Finish writes the archive's central directory, so the bytes read
						// afterwards form a complete zip.
						zipStream.Finish();
						byte[] zippedDocBytes = zippedDocStream.ToArray();
						return new MailAttachment(zippedDocBytes, attachedFileName);
					}
				}
			}
			return new MailAttachment(documentBytes, attachedFileName);
		}

		private static string GetSafeFileName(string fileName)
		{
			// Replaces each invalid file-name character with one underscore, e.g. "a/b:c" becomes
			// "a_b_c". Consecutive invalid characters produce consecutive underscores.
			return string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
		}

		private static FileInfo GenerateUniqueFileName(string networkPath, string fileName)
		{
			// Example: "report.csv" tries "report1.csv", then "report2.csv" and so on, and returns
			// the first name that doesn't exist.
			string fileNameWOExt = Path.GetFileNameWithoutExtension(fileName);
			string ext = Path.GetExtension(fileName);
			int nextNumber = 1;

			// Loops until a free name is found. The check and the later create are separate steps,
			// so the name is chosen only from the files that exist at check time.
			while (true)
			{
				string newFileName = fileNameWOExt + nextNumber.ToString(
					CultureInfo.InvariantCulture) + ext;

				FileInfo file = new FileInfo(Path.Combine(networkPath, newFileName));

				if (!file.Exists)
				{
					return file;
				}

				++nextNumber;
			}
		}

		/// <summary>
		/// Defaults to skipping empty documents.
		/// </summary>
		private bool doNotDeliverIfEmpty = true;
		private const string currentXmlVersion = "1.0";
		private const string xmlAttributeNotDeliverIfEmpty = "doNotDeliverIfEmpty";
		private const string xmlElementFileDelivery = "fileDelivery";
		/// <summary>
		/// Public, unlike the other XML names.
		/// </summary>
		public const string XmlElementEmailDelivery = "emailDelivery";
	}
}
