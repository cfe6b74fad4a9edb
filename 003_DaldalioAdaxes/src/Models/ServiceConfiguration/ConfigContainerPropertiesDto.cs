/*
 * Properties of a configuration container; each member can stay null, so a partial set of values
 * can be represented.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class ConfigContainerPropertiesDto
	{
		public Guid? Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public bool? ProtectedFromDeletion { get; set; }
	}
}
