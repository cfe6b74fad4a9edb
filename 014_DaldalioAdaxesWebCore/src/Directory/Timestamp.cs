/*
 * Timestamp that is either a named kind or the Specific kind holding a DateTime, serialized
 * through TimestampJsonConverter. Equality compares both the kind and the nullable value.
 */
using TimestampKind = Daldalio.Adaxes.Models.Directory.TimestampKind;
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	[JsonConverter(typeof(TimestampJsonConverter))]
	public struct Timestamp
	{
		private readonly TimestampKind kind;
		private readonly DateTime? specificValue;

		public Timestamp(TimestampKind kind)
		{
			// Specific is refused here because this constructor stores no value; Specific
			// timestamps come only from the DateTime constructor.
			if (kind == TimestampKind.Specific)
				throw new ArgumentOutOfRangeException("kind");

			this.kind = kind;
			this.specificValue = null;
		}

		public Timestamp(DateTime specificValue)
		{
			kind = TimestampKind.Specific;
			this.specificValue = specificValue;
		}

		public TimestampKind Kind
		{
			get { return kind; }
		}

		public DateTime? SpecificValue
		{
			get { return specificValue; }
		}

		public bool Equals(Timestamp other)
		{
			return kind == other.kind && specificValue.Equals(other.specificValue);
		}

		public override bool Equals(object obj)
		{
			if (obj is Timestamp)
			{
				var other = (Timestamp) obj;
				return Equals(other);
			}
			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Mixes the kind multiplied by 397 with the value's hash inside unchecked, so
				// overflow wraps instead of throwing; a null value hashes to 0.
				return ((int) kind*397) ^ specificValue.GetHashCode();
			}
		}

		public static bool operator ==(Timestamp left, Timestamp right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Timestamp left, Timestamp right)
		{
			return !left.Equals(right);
		}
	}
}
