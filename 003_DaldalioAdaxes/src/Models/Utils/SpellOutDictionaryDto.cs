/*
 * A nested dictionary that maps a string key to strings for single characters; the protected
 * constructor passes binary serialization data to the Dictionary base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.Utils
{
	[Serializable]
	public class SpellOutDictionaryDto : Dictionary<string, Dictionary<char, string>>
	{
		public SpellOutDictionaryDto()
		{
		}

		protected SpellOutDictionaryDto(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
