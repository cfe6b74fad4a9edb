using System;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Authentication
{
	/// <summary>
	/// Provides data for the ChangeCurrentUser event.
	/// </summary>
	public class ChangeCurrentUserEventArgs : EventArgs
	{
		/// <summary>
		/// Never null; the constructor rejects null.
		/// </summary>
		private IHttpContext context;
		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeCurrentUserEventArgs"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public ChangeCurrentUserEventArgs(IHttpContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			this.context = context;
		}

		/// <summary>
		/// Gets the web context.
		/// </summary>
		/// <value>The web context.</value>
		public IHttpContext Context
		{
			get { return context; }
		}
	}
}
