/*
 * Base for record contents: each subclass reports its kind through ContentType, and all of them
 * share a controls list. The second constructor copies the given controls into a new list, so a
 * null argument throws from the List constructor.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Utils.Ldif
{
	public abstract class LdifContent
	{
		public abstract LdifContentType ContentType { get; }

		protected LdifContent()
		{
			this.controls = new List<DirectoryControl>();
		}

		protected LdifContent(IEnumerable<DirectoryControl> controls)
		{
			this.controls = new List<DirectoryControl>(controls);
		}

		#region Properties
		public IList<DirectoryControl> Controls { get { return this.controls; } }

		#endregion Properties

		#region Data
		private readonly List<DirectoryControl> controls;

		#endregion Data
	}
}
