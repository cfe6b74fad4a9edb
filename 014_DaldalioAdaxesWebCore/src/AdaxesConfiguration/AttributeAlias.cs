/*
 * Pairs an alias name with the list of attribute names it stands for; both values are required and
 * the list is kept by reference, not copied.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public class AttributeAlias
	{
		private readonly string name;
		private readonly IList<string> attributes;

		public AttributeAlias(string name, IList<string> attributes)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}
			if (attributes == null)
			{
				throw new ArgumentNullException(nameof(attributes));
			}

			this.name = name;
			// The caller's list instance is stored, so later changes the caller makes to it show
			// through Attributes.
			this.attributes = attributes;
		}

		public string Name
		{
			get { return name; }
		}

		public IList<string> Attributes
		{
			get { return attributes; }
		}
	}
}
