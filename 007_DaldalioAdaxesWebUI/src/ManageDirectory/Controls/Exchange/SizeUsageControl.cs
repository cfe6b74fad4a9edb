/*
 * Shows storage usage as a pie chart panel drawn by client script, a label with the used size
 * against the quota and a label with the item count. The three sizes are held in plain fields, not
 * view state, so they must be set on every request before pre-render. Pre-render builds the label
 * texts, and the script descriptor sends the usage percent and chart color. A zero quota means
 * none is set: the text then omits the percent and total, the percent is 0, and that quota is
 * ignored for the color.
 */
using System;
using System.Text;
using System.Drawing;
using System.Web.UI;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Utils;

using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SizeUsageControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.SizeUsageControl")]
	//ReSharper disable InconsistentNaming
	public class SizeUsageControl : ScriptControlBase, ISizeUsageControl
	//ReSharper restore InconsistentNaming
	{
		#region consts
		private const string DefaultCssClass = "sizeUsageCtrl";
		private const string InfoPanelCssClass = DefaultCssClass + "-infoPnl";
		private const string SizeUsageLabelCssClass = DefaultCssClass + "-usageInfoLbl";
		private const string ItemCountLabelCssClass = DefaultCssClass + "-itemsInfoLbl";
		private const string PieChartCssClass = DefaultCssClass + "-pieChart";
		#endregion consts

		#region Fields

		private Label sizeUsageLabel;
		private Label itemsCountLabel;
		private Panel itemsCountPanel;
		private Panel pieChart;

		/// <summary>
		/// These are byte counts, and 0 stands for an unset or null size.
		/// </summary>
		private ulong usedSize;
		private ulong warningQuota;
		private ulong totalQuota;
		
		#endregion Fields

		#region

		public IAdmByteQuantifiedSize UsedSize
		{
			get
			{
				return (new AdmByteQuantifiedSize((long)usedSize));
			}
			set
			{
				usedSize = ConvertToInt64(value);
			}
		}

		public IAdmByteQuantifiedSize WarningQuota
		{
			get
			{
				return (new AdmByteQuantifiedSize((long)warningQuota));
			}
			set
			{
				warningQuota = ConvertToInt64(value);
			}
		}

		public IAdmByteQuantifiedSize TotalQuota
		{
			get
			{
				return (new AdmByteQuantifiedSize((long)totalQuota));
			}
			set
			{
				totalQuota = ConvertToInt64(value);
			}
		}

		/// <summary>
		/// The explicit implementation exposes the private, view-state-backed TotalItemCount only
		/// through ISizeUsageControl.
		/// </summary>
		int ISizeUsageControl.TotalItemCount
		{
			set
			{
				TotalItemCount = value;
			}
			get
			{
				return TotalItemCount;
			}
		}

		#endregion

		#region Overridden from System.Web.UI.WebControls.WebControl
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Panel wrapper = new Panel();
			Controls.Add(wrapper);
			wrapper.CssClass = "inline-block";

			pieChart = new Panel();
			pieChart.ID = "pieChart";
			wrapper.Controls.Add(pieChart);
			pieChart.CssClass = PieChartCssClass;

			Panel infoPanel = new Panel();
			Controls.Add(infoPanel);
			infoPanel.CssClass = "inline-block sizeUsageCtrl-infoPnl";

			Panel sizePanel = new Panel();
			infoPanel.Controls.Add(sizePanel);

			sizeUsageLabel = new Label();
			sizePanel.Controls.Add(sizeUsageLabel);
			sizeUsageLabel.CssClass = SizeUsageLabelCssClass;

			itemsCountPanel = new Panel();
			infoPanel.Controls.Add(itemsCountPanel);

			itemsCountLabel = new Label();
			itemsCountPanel.Controls.Add(itemsCountLabel);
			itemsCountLabel.CssClass = ItemCountLabelCssClass;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The texts are built here, late in the life cycle, so the values set during earlier
			// events are the ones shown.
			sizeUsageLabel.Text = this.GetStorageUsageInfo();
			itemsCountLabel.Text = this.GetItemsCountString();
		}

		#endregion

		#region ScriptControlBase overrride
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);
			
			// The client chart is told which element to draw in through its rendered ClientID,
			// along with a light grey background and the fill color from GetChartColor.
			descriptor.AddProperty("pieChartId", pieChart.ClientID);
			descriptor.AddProperty("usagePercent", this.GetUsagePercent());
			descriptor.AddProperty("backgroundChartColor", ColorTranslator.ToHtml(Color.FromArgb(230, 230, 230)));
			descriptor.AddProperty("usedSizeChartColor", this.GetChartColor());
		}

		#endregion

		#region Overrried from ControlBase

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		#endregion

		#region Overrided members from WebControl

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		#endregion

		#region Helper funcs
		
		private int TotalItemCount
		{
			get
			{
				return ViewStateAccessor.GetValue("totalItemCount", 0);
			}
			set
			{
				ViewStateAccessor.SetValue("totalItemCount", value);
			}
		}

		public bool ItemsCountVisible
		{
			get
			{
				// The panel is created in CreateChildControls, so that is ensured first. Without
				// it, reading or setting visibility before creation would hit a null field.
				EnsureChildControls();
				return itemsCountPanel.Visible;
			}
			set
			{
				EnsureChildControls();
				itemsCountPanel.Visible = value;
			}
		}

		private string GetStorageUsageInfo()
		{
			string storageUsageInfoStr;
			if (this.totalQuota == 0)
			{
				// With no total quota, only the used size is formatted. Otherwise the used size,
				// percent and total go into SizeUsedOf with the current culture.
				storageUsageInfoStr = string.Format(ManageDirectoryStrings.SizeUsed, UsedSize);
			}
			else
			{
				storageUsageInfoStr = string.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.SizeUsedOf,
					UsedSize, GetUsagePercent(), TotalQuota);
			}
			return storageUsageInfoStr;
		}
		

		private string GetItemsCountString()
		{
			return (string.Format("{0} {1}", ManageDirectoryStrings.TotalItems, TotalItemCount));
		}

		private int GetUsagePercent()
		{
			int usagePercent = 0;
			// The quota is divided by 100 first, in integer arithmetic. Used 750 of 1000 gives 750
			// / 10 = 75, used 999 of 1000 gives 99, and used 1500 of 1000 gives 150, since nothing
			// caps the result.
			if (this.totalQuota != 0)
			{
				usagePercent = (int)(usedSize / (totalQuota / 100));
			}
			return usagePercent;
		}

		private string GetChartColor()
		{
			// Reaching either limit turns the chart red. For example, warning 800 with used 800 is
			// red even when the total is 1000. A limit of 0 is skipped.
			if ((totalQuota != 0 && usedSize >= totalQuota) ||
				(warningQuota != 0 && usedSize >= warningQuota))
			{
				return ColorTranslator.ToHtml(Color.FromArgb(200, 0, 0));
			}
			return ColorTranslator.ToHtml(Color.FromArgb(34, 177, 36));
		}

		/// <summary>
		/// Null becomes 0, which the other methods read as no quota. The size's TotalSize is read
		/// as a 64-bit integer and cast to ulong.
		/// </summary>
		private static ulong ConvertToInt64(IAdmByteQuantifiedSize quantifiedSize)
		{
			if (quantifiedSize == null)
			{
				return 0;
			}
			else
			{
				return (ulong)AdsLargeInteger.ToInt64(quantifiedSize.TotalSize);
			}
		}
		#endregion
	}
}
