namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	using System;
	using System.Collections.Generic;
	using global::Resources;
	using Daldalio.Adaxes.Web.Common.Controls;
	using ManageDirStrings = global::Resources.ManageDirectoryStrings;

	/// <summary>
	/// A ListBox for displaying UM mailbox policies.
	/// </summary>
	public class UMMailboxPolicyListBox : ExchangeConfigObjectListBox
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UMMailboxPolicyListBox"/> class.
		/// </summary>
		public UMMailboxPolicyListBox()
		{
			// These pixel sizes are only constructor defaults, so markup or page code can still
			// override them.
			Width = 580;
			Height = 255;
		}

		/// <summary>
		/// Gets the name of the callback operation.
		/// </summary>
		protected override string CallbackOperationName
		{
			get
			{
				return "LoadUMMailboxPolicies";
			}
		}

		/// <summary>
		/// Adds the callback operation arguments.
		/// </summary>
		/// <param name="arguments">The loading arguments.</param>
		protected override void AddCallbackOperationArguments(IDictionary<string, object> arguments)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}

			base.AddCallbackOperationArguments(arguments);

			// The flag is sent with every load callback, so the server sees the value restored
			// from view state on postbacks as well.
			arguments.Add("FilterPoliciesByDialPlan", FilterPoliciesByDialPlan);
		}

		/// <summary>
		/// Adds the columns.
		/// </summary>
		protected override void AddColumns()
		{
			base.AddColumns();

			// The dial plan column is added after the base columns, so it always appears to the
			// right of them.
			ListBoxColumn column = new ListBoxColumn("associatedDialPlan", ManageDirStrings.AssociatedUMDialPlan, 1);
			Columns.Add(column);
		}

		/// <summary>
		/// Gets or sets a value indicating whether filter policies by UM dial plan.
		/// </summary>
		/// <value>
		/// <c>true</c> if filter policies by UM dial plan; otherwise, <c>false</c>.
		/// </value>
		public bool FilterPoliciesByDialPlan
		{
			get
			{
				// When the flag was never set in view state it reads as false, which means
				// policies are not filtered unless a page asks for it.
				return ViewStateAccessor.GetValue("filterPoliciesByDialPlan", false);
			}
			set
			{
				ViewStateAccessor.SetValue("filterPoliciesByDialPlan", value);
			}
		}
	}
}
