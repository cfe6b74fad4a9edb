/*
 * Support page code-behind. It is always enabled, forwards both kinds of operation result to the
 * SimpleMasterPage, asks for that master's stylesheet and sets a localized title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;

namespace Daldalio.Adaxes.Web.UI
{
	public partial class Support : PageBase
	{
		protected override bool IsPageComponentEnabled
		{
			get
			{
				return true;
			}
		}

		public override void DisplayResult(BatchOperationResult batchOperationResult)
		{
			Master.DisplayResult(batchOperationResult);
		}

		public override void DisplayResult(OperationResult operationResult)
		{
			Master.DisplayResult(operationResult);
		}

		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			// Only the simple master stylesheet is requested. The caller supplies the collection,
			// which must not be null.
			files.Add("Simple.Master.css");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			// The page title is the shared title template filled with the localized support
			// string.
			this.Title = string.Format(
				CultureInfo.CurrentCulture,
				global::Resources.Strings.TitleTemplate,
				global::Resources.Strings.Support);
		}
	}
}
