/*
 * Report of user accounts that have Exchange mail attributes but no delivContLength value. It
 * builds an LDAP filter that ANDs object category, object class, account type and attribute
 * conditions, and assigns it to the grid. It has no options control and reuses its description as
 * the options text.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using ComponentArt.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using CommonGridView=Daldalio.Adaxes.Web.Common.Controls.GridView;
using Web=Daldalio.Adaxes.Web.UI;
using Resources = Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// See <see cref="Report"/> for comments on what Reports and Report classes are.
	/// </summary>
	/// <remarks>
	/// Contains Report configuration and settings.
	/// </remarks>
	public class DefaultReceivingSizeReport : Report
	{
		protected override string Description
		{
			get 
			{
				return Resources.ReportsEmbeddedStrings.DefaultReceivingSizeDescription;
			}
		}

		protected override string Name
		{
			get 
			{
				return Resources.ReportsEmbeddedStrings.DefaultReceivingSize;
			}
		}

		protected override string OptionsSpecificDescription
		{
			get 
			{
				return Description; 
			}
		}

		protected override void InitDirectoryGridView(Daldalio.Adaxes.Web.Common.Controls.GridView.IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// Every term below is appended inside one "(&" ... ")" group, so an object must
			// satisfy all of them.
			System.Text.StringBuilder filterBuilder = new System.Text.StringBuilder();
			filterBuilder.Append("(&");
			filterBuilder.Append(FilterBuilder.Create("objectCategory", "person"));
			filterBuilder.Append(FilterBuilder.Create("objectClass", "user")); 
			// Bitwise AND match of sAMAccountType against SAM_USER_OBJECT, in addition to the
			// category and class terms.
			filterBuilder.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_USER_OBJECT));
			// "*" is the LDAP presence value, so these two terms require both mailNickname and
			// msExchHomeServerName to be set.
			filterBuilder.Append(FilterBuilder.Create("mailNickname", "*", true));
			filterBuilder.Append(FilterBuilder.Create("msExchHomeServerName", "*", true));
			// The negated presence term keeps only objects that have no delivContLength value.
			filterBuilder.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("delivContLength", "*", true)));
			filterBuilder.Append(")");
			
			gridView.SearchFilter = filterBuilder.ToString();
		}

		/// <summary>
		/// Returning null means the report has no options to configure.
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			return null;
		}
	}
}
