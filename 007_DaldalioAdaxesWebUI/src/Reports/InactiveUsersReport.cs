/*
 * Lists user objects created before a cutoff DaysNumber days back, whose lastLogonTimestamp and
 * lastLogon are each absent or below the cutoff, and whose pwdLastSet is below it. The cutoff is
 * computed from the clock whenever InitDirectoryGridView runs and appears as a file time for three
 * attributes and as generalized time for whenCreated. CreateOptionsControl sets the caption and
 * the initial day count on the options control inherited from DaysNumberReport, and
 * OptionsSpecificDescription echoes the chosen count.
 */
using System;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Provides information about all users, that were created more than the given number of days ago,
	/// and have no last logon information or haven't logged on during that time.
	/// </summary>
	public class InactiveUsersReport : DaysNumberReport
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.InactiveUsersDescription; }
		}

		/// <summary>
		/// See <see cref="Report.OptionsSpecificDescription"/>.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			// DaysNumber is formatted into the template under the current culture.
			get 
			{
				return String.Format(CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.InactiveUsersOptionsDescriptionTemplate, 
					DaysNumber);
			}
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.InactiveUsers; }
		}

		/// <summary>
		/// See <see cref="DaysNumberReport.DefaultValue"/>.
		/// </summary>
		public override int DefaultValue
		{
			// Also used as the initial text of the days box.
			get { return 90; }
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.InitDirectoryGridView"/>.
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
				throw new ArgumentNullException("gridView");

			// Example: DaysNumber 30 gives a cutoff 30 days before now in local time. ToFileTime
			// handles the local-to-UTC shift itself, whereas the generalized-time string is
			// formatted from an explicit UTC value.
			DateTime shiftDate = DateTime.Now.AddDays(-DaysNumber);
			long shiftDateInFileTime = shiftDate.ToFileTime();
			string shiftDateInGeneralizedTimeFormat = Transform.ToGeneralizedTime(shiftDate.ToUniversalTime());

			StringBuilder builder = new StringBuilder();
			builder.Append("(&");
			builder.Append(
				FilterBuilder.CreateObjectTypesFilter(new string[] { ObjectClassNames.User })
			);
			builder.Append(
				FilterBuilder.CreateLess(
					AttributeNames.WhenCreated, shiftDateInGeneralizedTimeFormat)
			);

			// The absent alternative keeps users who have never logged on; the same pattern
			// repeats for lastLogon below.
			builder.Append("(|");
			builder.Append(
				FilterBuilder.CreateAttributeDoesNotHaveValueFilter(AttributeNames.LastLogonTimestamp)
			);
			builder.Append(
				FilterBuilder.CreateLess(
					AttributeNames.LastLogonTimestamp, shiftDateInFileTime)
			);
			builder.Append(")");

			builder.Append("(|");
			builder.Append(
				FilterBuilder.CreateAttributeDoesNotHaveValueFilter(AttributeNames.LastLogon)
			);
			builder.Append(
				FilterBuilder.CreateLess(
					AttributeNames.LastLogon, shiftDateInFileTime)
			);
			builder.Append(")");

			// With no absent alternative here, users lacking a pwdLastSet value do not match.
			builder.Append(
				FilterBuilder.CreateLess(
					AttributeNames.PwdLastSet, shiftDateInFileTime)
			);
			builder.Append(")");

			gridView.SearchFilter = builder.ToString();
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			// The base control must exist before its caption and box are set, so
			// base.CreateOptionsControl runs first.
			System.Web.UI.Control optionsControl = base.CreateOptionsControl();
			CaptionLabel.Text = ReportsEmbeddedStrings.InactiveUsersForLast + "&nbsp;";
			DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
			return optionsControl;
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		#endregion
	}
}
