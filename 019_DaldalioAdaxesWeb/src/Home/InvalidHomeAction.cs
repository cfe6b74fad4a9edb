/*
 * Represents a home action whose configuration failed to build. It keeps the id and name and
 * carries an error message. It has no link confirmation and no control, shows a fixed icon, and
 * uses the error as its link tooltip.
 */
using System;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home
{
	public class InvalidHomeAction : HomeAction
	{
		#region Fields

		private string errorMessage;

		#endregion

		#region Ctors

		public InvalidHomeAction(Guid id, string name, string errorMessage)
			: base(id, name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(errorMessage, "errorMessage");

			this.errorMessage = errorMessage;
		}

		public InvalidHomeAction(HomeActionElement actionElement, string errorMessage)
			: base(actionElement)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(errorMessage, "errorMessage");

			this.errorMessage = errorMessage;
		}
		#endregion

		#region Overrides

		public override string HomePageLinkConfirmation
		{
			get { return null; }
		}

		public override string ControlPath
		{
			// A failed action has no control, so asking for its path throws.
			get { throw new NotSupportedException(); }
		}
		#endregion

		#region Public properties

		public override OperationIconInfo IconInfo
		{
			// The icon is fixed whatever the configuration says, and a new instance is returned on
			// every read.
			get { return new OperationIconInfo(OperationIconType.Standard, 4); }
		}

		public override string HomePageLinkToolTip
		{
			// The tooltip shows why the action could not be built.
			get { return ErrorMessage; }
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
		}
		#endregion
	}
}
