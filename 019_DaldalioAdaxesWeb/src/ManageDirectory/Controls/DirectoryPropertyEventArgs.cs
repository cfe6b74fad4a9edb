/*
 * Carries the name of a single directory property as event data. The constructor rejects a null or
 * empty name, so PropertyName is never null or empty on an instance built through it.
 */
using System;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	public class DirectoryPropertyEventArgs : EventArgs
	{
		private string propertyName;				// i.e. "givenName"


		/// <exception cref="ArgumentException"><paramref name="propertyName"/> is null or empty.</exception>
		public DirectoryPropertyEventArgs(string propertyName)
		{
			Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			this.propertyName = propertyName;
		}

		public string PropertyName
		{
			get { return propertyName; }
		}
	}
}
