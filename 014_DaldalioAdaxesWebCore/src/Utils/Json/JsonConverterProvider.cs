/*
 * Abstract hook through which a project adds its JSON converters to a shared list.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	public abstract class JsonConverterProvider
	{
		public abstract void AddConverters(IList<JsonConverter> container);
	}
}
