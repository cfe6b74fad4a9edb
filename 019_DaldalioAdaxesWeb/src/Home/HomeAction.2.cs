/*
 * Base class for home-page actions. It holds the id, name, title, tooltip, confirmation and icon,
 * built either from a configuration element or from just an id and a name. Subclasses override the
 * virtual members. ControlPath throws unless it is overridden, so every action that needs a
 * control must supply its own path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home
{
	public class HomeAction
	{
		#region Fields

		private Guid id;

		private string name;

		private DynamicLinkedPlaceHolder title;

		private string toolTip;

		private string confirmation;

		private OperationIconInfo iconInfo;

		#endregion

		#region Ctors

		public HomeAction(HomeActionElement actionElement)
		{
			if (actionElement == null)
			{
				throw new ArgumentNullException("actionElement");
			}

			this.id = actionElement.ID;
			this.name = actionElement.Name;

			this.title = actionElement.Title;
			this.toolTip = actionElement.ToolTip;

			this.confirmation = actionElement.Confirmation;
			this.iconInfo = actionElement.IconInfo;
		}

		/// <summary>
		/// This constructor leaves title, tooltip, confirmation and icon null. The first three can
		/// be set later through setters, but Confirmation has no setter and stays null.
		/// </summary>
		internal HomeAction(Guid id, string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.id = id;
			this.name = name;
		}

		#endregion

		#region Public properties

		public Guid Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public DynamicLinkedPlaceHolder Title
		{
			get { return title; }
			set { title = value; }
		}

		public string ToolTip
		{
			get { return toolTip; }
			set { toolTip = value; }
		}

		public virtual OperationIconInfo IconInfo
		{
			get { return iconInfo; }
			set { iconInfo = value; }
		}

		public virtual string Confirmation
		{
			get { return confirmation; }
		}

		/// <summary>
		/// By default the link confirmation and tooltip repeat Confirmation and ToolTip; subclasses
		/// override them to return null or other text.
		/// </summary>
		public virtual string HomePageLinkConfirmation
		{
			get { return Confirmation; }
		}

		public virtual string HomePageLinkToolTip
		{
			get { return ToolTip; }
		}

		public virtual string ControlPath
		{
			get
			{
				// The message names the concrete type, for example "…: InvalidTypeX.ControlPath".
				throw new NotSupportedException(string.Format(
					CultureInfo.CurrentCulture,
					"{0}: {1}.{2}",
					Strings.ErrorNotSupportedMethod,
					this.GetType().Name,
					"ControlPath"));
			}
		}
		#endregion
	}
}
