/*
 * Grid row for an object that can't be loaded: it shows the given name with a fixed icon and no
 * parent, and keeps the GUID.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class UnavailableObjectGridViewRowDataItem : GridViewObjectRowDataItem
	{
		private string name;
		private Guid objectGuid;

		public UnavailableObjectGridViewRowDataItem(string name, Guid objectGuid)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			// An empty format string gives the standard hyphenated GUID text, which becomes the
			// row key.
			Init(objectGuid.ToString(string.Empty, CultureInfo.InvariantCulture));
			this.name = name;
			this.objectGuid = objectGuid;
		}

		public override string Name
		{
			get { return name; }
		}

		public override string Icon
		{
			get { return "object.unavailable.png"; }
		}

		public override string ParentDisplayName
		{
			get { return null; }
		}

		public Guid ObjectGuid
		{
			get { return objectGuid; }
		}
	}
}
