using System.Globalization;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Operation that creates an export request for a mailbox. The request name is handled by the
	/// base class.
	/// </summary>
	internal class CreateMailboxExportRequestOperation : MailboxExportBaseOperation
	{
		readonly string filePath;
		readonly int badItemLimit;
		readonly int largeItemLimit;

		/// <summary>
		/// Initializes a new instance of CreateMailboxExportRequestOperation class.
		/// </summary>
		/// <param name="targetObject">Target object on which operation is applied.</param>
		/// <param name="requestId">Unique name for the export request.</param>
		/// <param name="filePath">UNC path to save exported pst. Path must be available by Exchange Server computer.</param>
		/// <param name="badItemLimit">Maximal amount of bad items for export.</param>
		/// <param name="largeItemLimit">Maximal amount of large items for export.</param>
		public CreateMailboxExportRequestOperation(IAdmObject targetObject, string requestId, string filePath,
			int badItemLimit, int largeItemLimit)
			: base(targetObject, requestId)
		{
			// The file path and the limits are stored as given, with no checks here.
			this.filePath = filePath;
			this.badItemLimit = badItemLimit;
			this.largeItemLimit = largeItemLimit;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CreateExportMailboxRequestPresentGeneralCapitalizedTemplate, BuildTargetObjectDisplayName());
		}

		/// <summary>
		/// Gets UNC path for the exported PST.
		/// </summary>
		public string FilePath
		{
			get
			{
				return filePath;
			}
		}

		/// <summary>
		/// Gets BadItemLimit parameter for export.
		/// </summary>
		public int BadItemLimit
		{
			get
			{
				return badItemLimit;
			}
		}

		/// <summary>
		/// Gets LargeItemLimit parameter for export.
		/// </summary>
		public int LargeItemLimit
		{
			get
			{
				return largeItemLimit;
			}
		}
	}
}
