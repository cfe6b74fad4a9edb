/*
 * Camel-cases member names like its base resolver, but writes dictionary keys exactly as they are
 * stored.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	public class AdaxesJsonContractResolver : CamelCasePropertyNamesContractResolver
	{
		/// <inheritdoc/>
		protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
		{
			if (objectType == null)
			{
				throw new ArgumentNullException(nameof(objectType));
			}

			var contract = base.CreateDictionaryContract(objectType);

			// Identity resolver: a key such as "DisplayName" stays "DisplayName" and is not
			// changed to "displayName".
			contract.DictionaryKeyResolver = (x) => x;

			return contract;
		}
	}
}
