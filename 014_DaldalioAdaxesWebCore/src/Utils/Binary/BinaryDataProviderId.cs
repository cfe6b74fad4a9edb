/*
 * Value type pairing a source name with that source's argument string, written as source:args and
 * parsed back by splitting at the first colon.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public readonly struct BinaryDataProviderId : IEquatable<BinaryDataProviderId>
	{
		public string SourceId { get; }
		
		public string Args { get; }
		
		public BinaryDataProviderId(string sourceId, string args)
		{
			ArgumentException.ThrowIfNullOrEmpty(sourceId, nameof(sourceId));
			ArgumentException.ThrowIfNullOrEmpty(args, nameof(args));
			
			SourceId = sourceId;
			Args = args;
		}

		/// <summary>
		/// Ordinal comparison of both parts; a default instance has null parts, so it equals only
		/// another default instance.
		/// </summary>
		public bool Equals(BinaryDataProviderId other) =>	
			SourceId == other.SourceId && Args == other.Args;

		public override string ToString() => SourceId + ":" + Args;

		public override bool Equals(object obj) => 
			obj is BinaryDataProviderId dataProviderId && Equals(dataProviderId);

		public override int GetHashCode() => HashCode.Combine(SourceId, Args);
		
		public static bool TryParse(string str, out BinaryDataProviderId result)
		{
			ArgumentException.ThrowIfNullOrEmpty(str, nameof(str));
			
			// Only the first colon splits, so args may contain colons: "Storage:a:b" gives source
			// "Storage" and args "a:b".
			var colonPos = str.IndexOf(':', 
				StringComparison.Ordinal);
			if (colonPos < 0)
			{
				result = default;
				return false;
			}

			var sourceId = str.Substring(0, colonPos);
			var args = str.Substring(colonPos + 1);
			
			result = new BinaryDataProviderId(sourceId, args);
			return true;
		}
	}
}
