/*
 * Holds one trust relationship as read-only data: partner name, trust type, direction and
 * attribute flags, with transitivity and forest-trust checks derived from those flags.
 */
using System;

namespace Daldalio.Adaxes.Directory.Configuration.Relations
{
	[Serializable]
	internal class TrustedRelation
	{
		readonly string trustPartner;
		readonly TrustType trustType;
		readonly TrustDirection trustDirection;
		readonly TrustAttributes trustAttributes;

		public TrustedRelation(string trustPartner, TrustType trustType,
			TrustDirection trustDirection, TrustAttributes trustAttributes)
		{
			this.trustPartner = trustPartner;
			this.trustType = trustType;
			this.trustDirection = trustDirection;
			this.trustAttributes = trustAttributes;
		}

		public string TrustPartner
		{
			get { return trustPartner; }
		}

		public TrustType TrustType
		{
			get { return trustType; }
		}

		public TrustDirection Direction
		{
			get { return trustDirection; }
		}

		public TrustAttributes Attributes
		{
			get { return trustAttributes; }
		}

		/// <summary>
		/// Transitive when ForestTransitive is set, or when WithinForest is set without
		/// NonTransitive. Any other combination, including no flags at all, is reported as
		/// non-transitive.
		/// </summary>
		public bool IsTransitive
		{
			get
			{
				if (IsAttributeDefined(trustAttributes, TrustAttributes.ForestTransitive))
				{
					return true;
				}

				bool isNonTransitive = IsAttributeDefined(
					trustAttributes, TrustAttributes.NonTransitive);
				if (IsAttributeDefined(trustAttributes, TrustAttributes.WithinForest) && !isNonTransitive)
				{
					return true;
				}

				return false;
			}
		}

		public bool IsForestTrust
		{
			get { return (IsAttributeDefined(trustAttributes, TrustAttributes.ForestTransitive)); }
		}

		/// <summary>
		/// True when any bit of the given mask is set in the value, not only when all of them are.
		/// </summary>
		static bool IsAttributeDefined(TrustAttributes value, TrustAttributes attributes)
		{
			return (value & attributes) != 0;
		}
	}
}
