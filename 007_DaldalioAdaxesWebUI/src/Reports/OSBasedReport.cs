/*
 * Lets the user pick an operating system, optionally narrowed to a service pack, from a drop-down
 * filled from the web interface configuration. It turns that choice into an LDAP filter over
 * computer accounts. Each list value is either an OS name, or the OS name, the separator and a
 * service pack name, where an empty service pack name stands for the "without SP" item.
 * InitDirectoryGridView splits the selected value back with ParseOSAndSPString and adds prefix
 * matches on operatingSystem and operatingSystemServicePack. The selected value is also what
 * SaveState returns and LoadState puts back.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class OSBasedReport : Report
	{
		public OSBasedReport()
		{
		}

		/// <summary>
		/// Joins OS and service pack in list values. When parsing, the OS part ends at the first
		/// '-' and only the next piece is read as the service pack.
		/// </summary>
		private const char Separator = '-';
		private const string OSItemCssClass = "osBasedReport-osItem";
		private const string SPItemCssClass = "osBasedReport-spItem";

		private Label captionLabel;
		private DropDownList osList;

		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.OSBasedReportDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.OSBasedReport; }
		}

		/// <summary>
		/// Calls EnsureOptionsControlCreated first so that osList is set before its selected value
		/// is read.
		/// </summary>
		protected string OperationSystem
		{
			get
			{
				EnsureOptionsControlCreated();
				return osList.SelectedValue;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get { return string.Format(CultureInfo.CurrentCulture, ReportsEmbeddedStrings.OSBasedOptionsDescriptionTemplate, OperationSystem); }
		}

		#endregion // Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// Worked example: selecting "Server 2008-SP2" gives osString "Server 2008" and
			// spString "Service Pack 2".
			string os = OperationSystem;
			string osString;
			string spString;

			ParseOSAndSPString(os, out osString, out spString);
			
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
				filter.Append(
					FilterBuilder.Create("objectCategory", "computer")
				);
				filter.Append(
					FilterBuilder.Create("objectClass", "computer")
				);
				filter.Append(
					FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_MACHINE_ACCOUNT)
				);
				filter.Append(
					FilterBuilder.Create("operatingSystem", osString + "*", true)
				);

				// A prefix match on a base name would also hit its R2 edition. For "Server 2008",
				// values starting with "Server 2008 R2" are therefore negated. A selected name
				// that already ends in R2 skips this step.
				if (!osString.EndsWith("R2"))
				{
					string osR2 = string.Format("{0} {1}", osString, "R2");
					filter.Append(
						FilterBuilder.CreateNegation(
							FilterBuilder.Create("operatingSystem", osR2 + "*", true)
						)
					);
				}
			
				// A null spString means a plain OS item was chosen, so no service pack condition
				// is added. An empty spString means the "without SP" item, which is matched by
				// requiring operatingSystemServicePack to be absent.
				if (spString != null)
				{
					if (spString == string.Empty)
					{
						filter.Append(
							FilterBuilder.CreateNegation(
								FilterBuilder.Create("operatingSystemServicePack", "*", true)
							)
						);
					}
					else
					{
						// Built by hand as a prefix match, e.g.
						// (operatingSystemServicePack=Service Pack 2*). Unlike the other clauses,
						// the value does not pass through FilterBuilder.
						filter.Append("(");
							filter.Append("operatingSystemServicePack");
							filter.Append("=");
							filter.Append(spString + "*");
						filter.Append(")");
					}
				}
			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		/// <summary>
		/// For each configured OS this adds its item and, when the OS lists service packs, a
		/// "without SP" item followed by one item per service pack. For example, OS "A" with pack
		/// "SP1" yields the values "A", "A-" and "A-SP1".
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			Panel container = new Panel();

			captionLabel = new Label();
			container.Controls.Add(captionLabel);
			captionLabel.Text = ReportsEmbeddedStrings.SelectOS + "&nbsp;";

			osList = new DropDownList();
			container.Controls.Add(osList);
			osList.ID = "OSList";
			osList.CssClass = "directoryDropDownList";
			osList.Width = new Unit(250, UnitType.Pixel);

            foreach (OperatingSystemElement osElement in WebInterfaceSection.ReadOnlyInstance.ReportsComponent.OperatingSystems)
			{
				ListItem osListItem = new ListItem(osElement.Name, osElement.Name);
				osListItem.Attributes.Add("class", OSItemCssClass);
				osList.Items.Add(osListItem);

				if (osElement.ServicePacks.Count > 0)
				{
					osList.Items.Add(CreateSPListItem(osElement.Name, string.Empty));
					foreach (ServicePackElement sp in osElement.ServicePacks)
					{
						osList.Items.Add(CreateSPListItem(osElement.Name, sp.Name));
					}
				}
			}

			return container;
		}

		/// <summary>
		/// The two child controls are released only on an explicit dispose and only while not yet
		/// disposed. base.Dispose sits in finally, so it runs even if a child dispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
			    if (!Disposed)
			    {
			        if (disposing)
			        {
						if (captionLabel != null)
						{
							captionLabel.Dispose();
							captionLabel = null;
						}

						if (osList != null)
						{
							osList.Dispose();
							osList = null;
						}
			        }
			    }
			}
			finally
			{
			    base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Writes to osList directly, so the options control must already exist. The state is the
		/// value SaveState returned.
		/// </summary>
		protected override void LoadState(string state)
		{
			osList.SelectedValue = state;
		}

        /// <summary>Writes current UI state.</summary>
		protected override string SaveState()
		{
			return OperationSystem;
		}

		private static ListItem CreateSPListItem(string osName, string spName)
		{
			string spText;
			if (string.IsNullOrEmpty(spName))
			{
				spText = ReportsEmbeddedStrings.WithoutSP;
			}
			else
			{
				spText = spName;
			}

			// Service pack text gets a "- " prefix in every browser but Firefox. The CSS class
			// below is set in both cases.
			if (HttpContext.Current.Request.Browser.Browser != "Firefox")
			{
				spText = "- " + spText;
			}

			ListItem item = new ListItem(spText, osName + Separator + spName);
			item.Attributes.Add("class", SPItemCssClass);

			return item;
		}

		/// <summary>
		/// "A" gives os "A" and sp null, and "A-" gives sp empty. "A-SP2" keeps only the trailing
		/// digits, giving "Service Pack 2", and an all-digit "12" gives "Service Pack 12". A pack
		/// name with no trailing digit, such as "SPx", becomes empty, the same as "without SP".
		/// </summary>
		private static void ParseOSAndSPString(string operationSystemWithServicePack, out string os, out string sp)
		{
			string[] strings = operationSystemWithServicePack.Split(Separator);
			os = strings[0];
			if (strings.Length == 1)
			{
				sp = null;
				return;
			}
			sp = strings[1];
			if (string.IsNullOrEmpty(sp))
			{
				return;
			}

			StringBuilder name = new StringBuilder("Service Pack ");
			// Walks back from the last character until the first non-digit. If the last character
			// is not a digit, index stays at Length - 1.
			int index = sp.Length - 1;
			for (; index >= 0; index--)
			{
				char ch = sp[index];
				if (!Char.IsDigit(ch))
				{
					break;
				}
			}
			if (index == sp.Length - 1)
			{
				sp = string.Empty;
				return;
			}
			name.Append(sp.Substring(index + 1));
			sp = name.ToString();
		}
	}
}
