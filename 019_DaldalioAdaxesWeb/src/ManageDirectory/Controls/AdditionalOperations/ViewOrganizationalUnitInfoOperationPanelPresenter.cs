/*
 * Decides whether the organizational unit info panel is shown. It requests a fixed set of contact,
 * address and related properties for the target, and hides the panel when there is no target or
 * the target has none of them set.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	public class ViewOrganizationalUnitInfoOperationPanelPresenter : AdditionalOperationPanelPresenter
	{
		#region Data

		readonly static string[] requiredPropertiesArray = new string[]
			{
				"telephoneNumber",
				"facsimileTelephoneNumber",
				"street",
				"l",
				"st",
				"postalCode",
				"co",
				"postOfficeBox",
				"businessCategory",
				"managedBy",
				"wWWHomePage",
				"seeAlso"
			};

		#endregion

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
		public ViewOrganizationalUnitInfoOperationPanelPresenter(IAdditionalOperationPanel view) : base(view)
		{ }

		#endregion

		public override void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
				throw new ArgumentNullException("requiredProperties");

			base.AddRequiredProperties(requiredProperties);

			// UnionWith skips names already added by the base class or by other panels.
			requiredProperties.UnionWith(requiredPropertiesArray);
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

			bool isVisible = true;

			// The loop stops at the first property the target contains. For example, an OU with
			// only street set leaves the panel as it is, while one with none of the twelve
			// properties hides it.
			foreach (string propertyName in requiredPropertiesArray)
			{
				if(View.TargetObject.Contains(propertyName))
				{
					isVisible = false;
					break;
				}
			}

			if(isVisible)
				View.Visible = false;
		}

		#endregion
	}
}
