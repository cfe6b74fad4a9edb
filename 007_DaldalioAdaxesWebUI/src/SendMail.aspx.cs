/*
 * Mail-sending page in the Skeleton master whose only logic is gating and styling. It is enabled
 * unless the sendMail operation is disabled in the web interface configuration, and it adds
 * SendMailPage.css to the base stylesheets.
 */
using System;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.UI.Common.Pages;

namespace Daldalio.Adaxes.Web.UI
{
	public class SendMail : PageBase
	{
		protected override bool IsPageComponentEnabled
		{
			get { return !ConfigurationHelper.IsOperationDisabled("sendMail", WebInterfaceSection.ReadOnlyInstance); }
		}

		protected override void BuildRequiredCssFilesCollection(
			ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("SendMailPage.css");
		}

		public new Skeleton Master
		{
			get { return (Skeleton)base.Master; }
		}
	}
}
