/*
 * Fills a collapsible info button for a domain object with its forest name, domain and forest
 * functional levels, and a link to the object named in its managedBy attribute. The panel is
 * hidden when there is no target or the target is not a domain. AddRequiredProperties asks for
 * managedBy so that LoadView can read it from the loaded target. DetermineForestName matches the
 * target's domain against the cached managed forests.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	using Resources = Daldalio.Adaxes.Web.Resources.Strings;

	public class ViewDomainInfoOperationPanelPresenter : AdditionalOperationPanelPresenter
	{
		#region Constructors

		/// <summary>
		/// Initializes the class instance.
		/// </summary>
		/// <param name="view">
		/// The view that is presented by this presenter.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="view"/> is <see langword="null"/> reference.</para>
		/// </exception>
		public ViewDomainInfoOperationPanelPresenter(IAdditionalOperationPanel view) : base(view)
		{ }

		#endregion

		public override void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
				throw new ArgumentNullException("requiredProperties");

			// Only managedBy is read from the target's loaded properties; the functional levels
			// come from the domain and cross-ref container objects.
			requiredProperties.Add("managedBy");
		}

		#region Methods

		protected override void LoadView()
		{
			base.LoadView();

			if(View.TargetObject == null)
			{
				View.Visible = false;
				return;
			}

			IAdmDomain domain = View.TargetObject.AdmObject as IAdmDomain;
			// A target whose object does not implement IAdmDomain hides the panel as well.
			if(domain == null)
			{
				View.Visible = false;
				return;
			}

			IDomainInfoRollupButton button = (IDomainInfoRollupButton) View.MainControl;
			button.ForestLabel.Text = DetermineForestName();

			//Get domain functional level
			try
			{
				// A COM failure while reading a level shows the Unknown text instead of failing
				// the whole page.
				button.DomainFunctionalLevelLabel.Text = DomainInfoHelper.ConvertDomainFunctionalLevelToString(domain.DomainFunctionalLevel);
			}
			catch (COMException)
			{
				button.DomainFunctionalLevelLabel.Text = Resources.Unknown;
			}
			
			//Get forest functional level
			IAdmCrossRefContainer crossrefContainer;
			try
			{
				crossrefContainer = domain.ForestCrossRefContainer;
				button.ForestFunctionalLevelLabel.Text = DomainInfoHelper.ConvertForestLevelToString(crossrefContainer.ForestFunctionalLevel);
			}
			catch (COMException)
			{
				button.ForestFunctionalLevelLabel.Text = Resources.Unknown;
				return;
			}

			string managedBy = View.TargetObject.GetPropertyValue<string>("managedBy");

			// When managedBy is absent the link is hidden. Otherwise its DN is combined with the
			// target's server into a path, whose name is HTML-encoded for the link text and whose
			// full string becomes the path parameter of ViewObject.aspx.
			if(managedBy != null)
			{
				AdsPath path = new AdsPath(View.TargetObject.Path.Server, managedBy);
				string name = Utils.AdsiHelper.ExtractObjectName(path);
				button.ManagedByLink.Text = HttpUtility.HtmlEncode(name);
				button.ManagedByLink.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", path.ToString());
			}
			else
			{
				button.ManagedByLink.Visible = false;
			}
		}

		/// <summary>
		/// Derives the domain name from the target's DN and returns the name of the first managed
		/// forest holding a domain with that name, compared case-insensitively, or the Unknown text
		/// when none matches.
		/// </summary>
		private string DetermineForestName()
		{
			ManagedDomainCache domaincache = new ManagedDomainCache(View.Context);
			ICollection<ManagedForest> forests = domaincache.GetForests();

			DN objectDn = new DN(View.TargetObject.Path.DN);
			string domainName = Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(objectDn);
			foreach(ManagedForest forest in forests)
			{
				foreach(ManagedDomain domain in forest.Domains)
				{
					if(StringComparer.OrdinalIgnoreCase.Equals(domainName, domain.Name))
						return forest.Name;
				}
			}
			return Resources.Unknown;
		}

		#endregion
	}
}
