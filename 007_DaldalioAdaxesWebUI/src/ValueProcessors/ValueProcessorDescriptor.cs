/*
 * Names a value processor type and carries its parameters. The type name must be non-empty, and
 * Parameters is never null because a null argument becomes an empty dictionary.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class ValueProcessorDescriptor
	{
		private readonly string typeName;
		private readonly IDictionary<string, object> parameters;

		public ValueProcessorDescriptor(string typeName, IDictionary<string, object> parameters)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(typeName, "typeName");

			this.typeName = typeName;

			if (parameters == null)
			{
				this.parameters = new Dictionary<string, object>();
			}
			else
			{
				// Stored by reference, so the caller's later edits to this dictionary show through
				// Parameters.
				this.parameters = parameters;
			}
		}

		public IDictionary<string, object> Parameters
		{
			get { return parameters; }
		}

		public string TypeName
		{
			get { return typeName; }
		}
	}
}
