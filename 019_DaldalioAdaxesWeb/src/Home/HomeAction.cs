using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// A home page action available to a user.
	/// </summary>
	/// <remarks>
	/// A home page action is an operation that can be performed by a user on some object.
	/// For example, contact properties editing is a home page action.
	/// </remarks>
	public abstract class HomeAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="HomeAction"/> class.
		/// </summary>
		/// <param name="id">The unique identifier of the new home page action instance.</param>
		/// <param name="name">The visual name of the new home page action instance.</param>
		protected HomeAction(Guid id, string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.id = id;
			this.name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">The configuration element that defines the new home page action instance.</param>
		protected HomeAction(HomeActionElement actionElement)
		{
			if (actionElement == null)
			{
				throw new ArgumentNullException("actionElement");
			}

			this.id = actionElement.Id;

			// A missing or empty localized name falls back to the action ID text, so Name is never
			// empty.
			this.name = ConfigurationHelper.GetResourceString(actionElement.Name);
			if (string.IsNullOrEmpty(this.name))
			{
				this.name = id.ToString(string.Empty, CultureInfo.CurrentCulture);
			}

			this.description = ConfigurationHelper.GetResourceString(actionElement.Description);
			this.confirmation = ConfigurationHelper.GetResourceString(actionElement.Confirmation);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the unique identifier of this home page action instance.
		/// </summary>
		public Guid Id
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// Gets the name of this home page action instance.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets or sets the description of this home page action instance.
		/// </summary>
		/// <value>Default is <b>null</b></value>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		/// <summary>
		/// Gets or sets the confirmation message to show to a user before executing this action.
		/// </summary>
		/// <value>Default is <b>null</b></value>
		public string Confirmation
		{
			get
			{
				return confirmation;
			}
			set
			{
				confirmation = value;
			}
		}

		/// <summary>
		/// Gets the URL of the page that will be opened when a user
		/// navigates to the home page action from the <see cref="HomePage"/> page.
		/// </summary>
		public virtual string HomePageLinkUrl
		{
			get
			{
				// The link carries the action ID in invariant form so the action page can look it
				// up regardless of culture.
				return UrlBuilder.BuildUrl("~/HomeAction.aspx", "id", Id.ToString(string.Empty, CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Gets the target frame URL of the home page action instance.
		/// </summary>
		public virtual string HomePageLinkTarget
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the text to display when a user points at the home page action instance.
		/// </summary>
		public virtual string HomePageLinkToolTip
		{
			get
			{
				return Description;
			}
		}

		/// <summary>
		/// Gets the confirmation message to show to a user before navigating to the home page action page.
		/// </summary>
		public abstract string HomePageLinkConfirmation
		{
			get;
		}

		/// <summary>
		/// Gets the icon information of the home page action.
		/// </summary>
		public virtual OperationIconInfo IconInfo
		{
			get
			{
				// Without an override every action uses the standard icon with index 3.
				return new OperationIconInfo(OperationIconType.Standard, 3);
			}
		}

		#endregion

		#region Public abstract properties

		/// <summary>
		/// Gets the path to the Web user control that implements the UI of this home page action instance.
		/// </summary>
		public abstract string ControlPath
		{
			get;
		}

		#endregion

		#region Private fields

		private Guid id;
		private string name;
		private string description;
		private string confirmation;

		#endregion
	}
}
