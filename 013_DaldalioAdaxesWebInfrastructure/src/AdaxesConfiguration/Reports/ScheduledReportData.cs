/*
 * Wraps one raw scheduled-report entry so the web layer can read and edit its title, report,
 * document, arguments and delivery settings, and convert the whole entry to and from
 * ReportScheduleDataDto. Report and document values are wrapped on read, through the context's
 * object creator and the injected document creator, and unwrapped on write through
 * IRawAdapteeProvider. Delivery settings are copied field by field into DTOs and back; unset
 * nullable DTO flags are replaced by defaults, and file paths and names are trimmed before they
 * are stored. FromDto requires Report to be set first, because argument conversion needs that
 * report's configuration.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Implements <see cref="IScheduledReportData"/>.
	/// </summary>
	[ServiceRegistration(typeof(IScheduledReportData))]
	public class ScheduledReportData : BaseAdsiAdapter<IAdmScheduledReportData>, IScheduledReportData
	{
		private readonly IReportConvert reportConvert;
		/// <summary>
		/// Wraps raw report documents; used by the Document getter and by CreateDocument.
		/// </summary>
		private readonly ReportDocumentCreator docCreator;


		/// <inheritdoc/>
		public ScheduledReportData(IAdmScheduledReportData adaptee, AdmTopAdapterContext context,
			IReportConvert reportConvert, ReportDocumentCreator docCreator)
			: base(adaptee, context)
		{
			this.reportConvert = reportConvert;
			this.docCreator = docCreator;
		}


		/// <inheritdoc/>
		public string Id => Adaptee.ID;

		/// <inheritdoc/>
		public string CustomTitle
		{
			get => Adaptee.CustomTitle;
			set => Adaptee.CustomTitle = value;
		}

		/// <inheritdoc/>
		public IReport Report
		{
			get
			{
				// Context is cast back to AdmTopAdapterContext, the type the constructor receives,
				// to reach ObjectCreator; every read creates a new IReport wrapper.
				var context = (AdmTopAdapterContext)Context;
				return context.ObjectCreator.Create<IReport>(Adaptee.Report, context);
			}
			set
			{
				// Null is rejected, so the report can be replaced but not cleared through this
				// setter.
				ExceptionHelper.ThrowIfNull(value, nameof(value));
				Adaptee.Report = ((IRawAdapteeProvider<Interop.Adsi.Reports.IAdmReport>)value).Adaptee;
			}
		}

		/// <inheritdoc/>
		public IReportDocument Document
		{
			get
			{
				IAdmReportDocument doc = Adaptee.Document;
				// Unlike Report, a missing document yields null instead of a wrapper.
				return doc == null ? null : docCreator(doc);
			}
			set
			{
				ExceptionHelper.ThrowIfNull(value, nameof(value));
				Adaptee.Document = ((IRawAdapteeProvider<Interop.Adsi.Reports.Document.IAdmReportDocument>)value).Adaptee;
			}
		}

		/// <inheritdoc/>
		public ReportDeliveryDto Delivery
		{
			get
			{
				IAdmReportDelivery delivery = Adaptee.Delivery;
				// Both sub-objects are read from the raw delivery, so the returned DTO always has
				// EmailDelivery and FileDelivery filled in.
				IAdmReportDeliveryEmail emailDelivery = delivery.EmailDelivery;
				IAdmReportDeliveryFile fileDelivery = delivery.FileDelivery;

				return new ReportDeliveryDto
				{
					DoNotDeliverIfEmpty = delivery.DoNotDeliverIfEmpty,
					EmailDelivery = new ReportDeliveryEmailDto
					{
						Enabled = emailDelivery.Enabled,
						UseCustomSubjectAndBody = emailDelivery.UseCustomSubjectAndBody,
						CustomSubject = emailDelivery.CustomSubject,
						CustomBody = emailDelivery.CustomBody,
						FormatAsHtml = emailDelivery.FormatAsHtml,
						AttachFile = emailDelivery.AttachFile,
						ZipAttachedFile = emailDelivery.ZipAttachedFile,
						IncludeFileLink = emailDelivery.IncludeFileLink,
						EmbedIntoEmailBody = emailDelivery.EmbedIntoEmailBody
					},
					FileDelivery = new ReportDeliveryFileDto
					{
						Enabled = fileDelivery.Enabled,
						NetworkPath = fileDelivery.NetworkPath,
						Filename = fileDelivery.FileName,
						OverwriteOptions = (FileOverwriteOptions)fileDelivery.OverwriteOptions
					}
				};
			}
			set
			{
				ExceptionHelper.ThrowIfNull(value, nameof(value));

				IAdmReportDelivery delivery = Adaptee.Delivery;
				delivery.DoNotDeliverIfEmpty = value.DoNotDeliverIfEmpty;
				// A null sub-DTO leaves that part of the stored delivery unchanged, so a caller
				// can update the email settings or the file settings alone.
				if (value.EmailDelivery != null)
				{
					IAdmReportDeliveryEmail emailDelivery = delivery.EmailDelivery;
					emailDelivery.Enabled = value.EmailDelivery.Enabled;
					// Unset nullable flags fall back to false, except AttachFile, which defaults
					// to true; for example, a DTO with only Enabled set stores attach-file on and
					// custom text, HTML, zip, link and embed off.
					emailDelivery.UseCustomSubjectAndBody = value.EmailDelivery.UseCustomSubjectAndBody.GetValueOrDefault();
					emailDelivery.CustomSubject = value.EmailDelivery.CustomSubject;
					emailDelivery.CustomBody = value.EmailDelivery.CustomBody;
					emailDelivery.FormatAsHtml = value.EmailDelivery.FormatAsHtml.GetValueOrDefault();
					emailDelivery.AttachFile = value.EmailDelivery.AttachFile.GetValueOrDefault(true);
					emailDelivery.ZipAttachedFile = value.EmailDelivery.ZipAttachedFile.GetValueOrDefault();
					emailDelivery.IncludeFileLink = value.EmailDelivery.IncludeFileLink.GetValueOrDefault();
					emailDelivery.EmbedIntoEmailBody = value.EmailDelivery.EmbedIntoEmailBody.GetValueOrDefault();
				}
				if (value.FileDelivery != null)
				{
					IAdmReportDeliveryFile fileDelivery = delivery.FileDelivery;
					fileDelivery.Enabled = value.FileDelivery.Enabled;
					// The path loses leading whitespace and trailing backslashes or whitespace,
					// while the name loses leading and trailing ones alike; see the helpers below.
					fileDelivery.NetworkPath = PrepareNetworkPath(value.FileDelivery.NetworkPath);
					fileDelivery.FileName = PrepareFileName(value.FileDelivery.Filename);
					// The enum is converted by numeric value, so both enums must keep matching
					// member values.
					fileDelivery.OverwriteOptions = (Interop.Adsi.Reports.Schedule.ADM_FILEOVERWRITEOPTIONS_ENUM)value.FileDelivery.OverwriteOptions;
				}
			}
		}

		/// <inheritdoc/>
		public bool SelfScheduled => Adaptee.SelfScheduled;


		/// <inheritdoc/>
		public void FromDto(ReportScheduleDataDto dto)
		{
			ExceptionHelper.ThrowIfNull(dto, nameof(dto));
			// Report is read first because argument conversion needs its configuration, and an
			// entry without a report cannot be filled.
			IReport report = Report;
			if (report == null)
			{
				throw new InvalidOperationException(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, "Report"));
			}

			CustomTitle = dto.Title;
			// Null Arguments keep the stored arguments, whereas the title is always overwritten,
			// even with null.
			if (dto.Arguments != null)
			{
				Adaptee.ReportArguments = reportConvert.ToRawArguments(dto.Arguments, report.GetConfiguration());
			}
			// The Delivery setter throws on null, so dto.Delivery must be present.
			Delivery = dto.Delivery;

			// A new document of the requested type replaces the stored one instead of being merged
			// into it; dto.Document must be set, because its Type is read directly.
			IReportDocument doc = CreateDocument(dto.Document.Type);
			doc.FromDto(dto.Document);
			// Columns come from the top-level DTO, not from dto.Document.
			doc.Columns = dto.Columns;
			Document = doc;
		}

		/// <inheritdoc/>
		public ReportScheduleDataDto ToDto()
		{
			// Document and Columns stay null when no document is stored.
			return new ReportScheduleDataDto
			{
				Id = Id,
				Title = CustomTitle,
				Arguments = reportConvert.FromRawArguments(Adaptee.ReportArguments, true),
				Delivery = Delivery,
				Document = Document?.ToDto(),
				Columns = Document?.Columns,
				SelfScheduled = SelfScheduled
			};
		}

		/// <inheritdoc/>
		public IReportDocument CreateDocument(DocumentType docType)
		{
			var doc = Adaptee.CreateDocument((Interop.Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM)docType);
			return docCreator(doc);
		}


		/// <summary>
		/// Leading backslashes are kept so a UNC prefix survives; for example, "  \\srv\share\ "
		/// becomes "\\srv\share". Null or empty input passes through unchanged.
		/// </summary>
		private static string PrepareNetworkPath(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			return TrimInvalidCharsEnd(value.TrimStart());
		}

		/// <summary>
		/// Both ends are stripped of backslashes and whitespace; for example, " \report.csv "
		/// becomes "report.csv", and "\\" becomes empty.
		/// </summary>
		private static string PrepareFileName(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			value = TrimInvalidCharsStart(value);
			value = TrimInvalidCharsEnd(value);
			return value;
		}

		private static string TrimInvalidCharsStart(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			// startIndex stays null when the first character is kept, and then the original string
			// is returned; otherwise it ends one past the last trimmed character. For example, "\
			// a" gives 1, then 2, then breaks on 'a', and Substring(2) is "a".
			int? startIndex = null;
			for (int i = 0; i < value.Length; ++i)
			{
				char c = value[i];
				if ((c != '\\') && (!char.IsWhiteSpace(c)))
				{
					break;
				}

				startIndex = i + 1;
			}

			if (startIndex != null)
			{
				// startIndex equal to Length means every character was trimmed.
				if (startIndex >= value.Length)
				{
					return string.Empty;
				}

				return value.Substring(startIndex.Value);
			}

			return value;
		}

		private static string TrimInvalidCharsEnd(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			// lastIndex ends at the index of the last kept character; for example, "a\ " gives 1,
			// then 0, then breaks on 'a', and Substring(0, 1) is "a".
			int? lastIndex = null;
			for (int i = value.Length - 1; i >= 0; --i)
			{
				char c = value[i];
				if ((c != '\\') && (!char.IsWhiteSpace(c)))
				{
					break;
				}

				lastIndex = i - 1;
			}

			if (lastIndex != null)
			{
				// A value of -1 means every character was trimmed.
				if (lastIndex < 0)
				{
					return string.Empty;
				}

				return value.Substring(0, lastIndex.Value + 1);
			}

			return value;
		}
	}
}
