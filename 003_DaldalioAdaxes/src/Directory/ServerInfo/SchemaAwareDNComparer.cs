using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Compares DNs using the schema
	/// </summary>
	public class SchemaAwareDNComparer : IComparer<string>, IComparer<DN>, IEqualityComparer<String>, IEqualityComparer<DN>
	{
		#region private members
		/// <summary>
		/// Compares and hashes DNs using each attribute's syntax from the schema, so values are
		/// matched by the schema's rules rather than by plain text.
		/// </summary>
		private INtdsSchema schema;
		#endregion


		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaAwareDNComparer"/> class.
		/// </summary>
		/// <param name="schema">The schema to compare items using.</param>
		/// <exception cref="ArgumentNullException"><b>schema</b> is null.</exception>
		private SchemaAwareDNComparer(INtdsSchema schema)
		{
			if (schema == null)
			{
				throw new ArgumentNullException("schema");
			}

			this.schema = schema;
		}
		#endregion


		#region IComparer<string> Members
		public int Compare(string x, string y)
		{
			DN xDN = new DN(x);
			DN yDN = new DN(y);

			return SchemaAwareDNComparer.Compare(xDN, yDN, this.schema);
		}
		#endregion

		#region IComparer<DN> Members
		public int Compare(DN x, DN y)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}

			if (y == null)
			{
				throw new ArgumentNullException("y");
			}

			return SchemaAwareDNComparer.Compare(x, y, this.schema);
		}
		#endregion

		#region IEqualityComparer<string> Members
		public bool Equals(string x, string y)
		{
			DN xDN = new DN(x);
			DN yDN = new DN(y);

			return SchemaAwareDNComparer.Equals(xDN, yDN, this.schema);
		}

		public int GetHashCode(string obj)
		{
			return SchemaAwareDNComparer.GetHashCode(new DN(obj), this.schema);
		}
		#endregion

		#region IEqualityComparer<DN> Members
		public bool Equals(DN x, DN y)
		{
			// Two null DNs are equal; null and non-null are not.
			if (x == null || y == null)
			{
				return x == null && y == null;
			}
			else
			{
				return SchemaAwareDNComparer.Equals(x, y, this.schema);
			}
		}

		public int GetHashCode(DN obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			return SchemaAwareDNComparer.GetHashCode(obj, this.schema);
		}
		#endregion


		#region static methods
		/// <summary>
		/// Gets a comparer created with the specified schema.
		/// </summary>
		/// <param name="schema">The schema to compare items with.</param>
		/// <returns>A new instance of <see cref="SchemaAwareDNComparer"/> class.</returns>
		/// <exception cref="ArgumentNullException"><b>schema</b> is null.</exception>
		public static SchemaAwareDNComparer GetComparer(INtdsSchema schema)
		{ 
			return new SchemaAwareDNComparer(schema);
		}
		#endregion

		/// <summary>
		/// Performs DN comparison.
		/// </summary>
		/// <param name="x">The first DN to compare</param>
		/// <param name="y">The second DN to compare</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		private static int Compare(DN x, DN y, INtdsSchema schema)
		{
			// Compares RDNs

			System.Collections.Generic.IReadOnlyList<Rdn> xRdns = x.Rdns;
			System.Collections.Generic.IReadOnlyList<Rdn> yRdns = y.Rdns;

			int minRdnCount = 0;

			// Compares RDNs pairwise in order; if one DN is a prefix of the other, the longer DN
			// sorts after the shorter one.
			for (/* no initializer */; minRdnCount < xRdns.Count & minRdnCount < yRdns.Count; ++minRdnCount)
			{
				int result = SchemaAwareDNComparer.Compare(xRdns[minRdnCount], yRdns[minRdnCount], schema);
				if (result != 0)
				{
					return result;
				}
			}

			if (minRdnCount != xRdns.Count)
			{
				return 1;
			}
			else if (minRdnCount != yRdns.Count)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Performs Rdn comparison.
		/// </summary>
		/// <param name="x">The first Rdn to compare</param>
		/// <param name="y">The second Rdn to compare</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		private static int Compare(Rdn x, Rdn y, INtdsSchema schema)
		{
			// Parts of a multivalued RDN are sorted before comparing, so the order in which the
			// parts were written does not matter.
			if (x.IsMultivalued || y.IsMultivalued)
			{
				System.Collections.ObjectModel.Collection<RdnPart> xParts = x.Parts;
				RdnPart[] xArray = new RdnPart[xParts.Count];
				xParts.CopyTo(xArray, 0);
				Array.Sort(xArray);

				System.Collections.ObjectModel.Collection<RdnPart> yParts = y.Parts;
				RdnPart[] yArray = new RdnPart[yParts.Count];
				yParts.CopyTo(yArray, 0);
				Array.Sort(yArray);

				int minPartCount = 0;

				for (/* no initializer */; minPartCount < xArray.Length && minPartCount < yArray.Length; ++minPartCount)
				{
					int result = SchemaAwareDNComparer.Compare(xArray[minPartCount], yArray[minPartCount], schema);
					if (result != 0)
					{
						return result;
					}
				}

				if (minPartCount != xArray.Length)
				{
					return 1;
				}
				else if (minPartCount != yArray.Length)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return SchemaAwareDNComparer.Compare(x.RdnPart, y.RdnPart, schema);
			}
		}

		/// <summary>
		/// Performs RdnPart comparison.
		/// </summary>
		/// <param name="x">The first RdnPart to compare</param>
		/// <param name="y">The second RdnPart to compare</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		private static int Compare(RdnPart x, RdnPart y, INtdsSchema schema)
		{
			// Attribute types are compared case-insensitively first; the values are then compared
			// with the syntax of x's type, which is the same type at that point.
			int result = StringComparer.OrdinalIgnoreCase.Compare(x.Type, y.Type);
			if (result != 0)
			{
				return result;
			}

			// An unknown attribute type makes the schema lookup throw.
			IComparer<string> comparer = schema.GetAttributeType(x.Type).NtdsAttributeSyntax;
			return comparer.Compare(x.Value, y.Value);
		}

		/// <summary>
		/// Compares the specified DNs for equality.
		/// </summary>
		/// <param name="x">The first DN to compare.</param>
		/// <param name="y">The second DN to compare.</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		/// <returns>true when DNs are equal; otherwise, false.</returns>
		private static bool Equals(DN x, DN y, INtdsSchema schema)
		{
			System.Collections.Generic.IReadOnlyList<Rdn> xRdns = x.Rdns;
			System.Collections.Generic.IReadOnlyList<Rdn> yRdns = y.Rdns;

			if (xRdns.Count != yRdns.Count)
			{
				return false;
			}

			for (int i = 0; i < xRdns.Count; ++i)
			{
				if (!SchemaAwareDNComparer.Equals(xRdns[i], yRdns[i], schema))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Compares the specified Rdns for equality.
		/// </summary>
		/// <param name="x">The first Rdn to compare.</param>
		/// <param name="y">The second Rdn to compare.</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		/// <returns>true when Rdns are equal; otherwise, false.</returns>
		private static bool Equals(Rdn x, Rdn y, INtdsSchema schema)
		{
			// RDNs with different part counts are never equal; with equal counts, both sides are
			// multivalued or neither is.
			if (x.PartCount != y.PartCount)
			{
				return false;
			}
			else if (x.IsMultivalued)
			{
				System.Collections.ObjectModel.Collection<RdnPart> xParts = x.Parts;
				RdnPart[] xArray = new RdnPart[xParts.Count];
				xParts.CopyTo(xArray, 0);
				Array.Sort(xArray);

				System.Collections.ObjectModel.Collection<RdnPart> yParts = y.Parts;
				RdnPart[] yArray = new RdnPart[yParts.Count];
				yParts.CopyTo(yArray, 0);
				Array.Sort(yArray);

				for (int i = 0; i < xArray.Length; ++i)
				{
					if (!SchemaAwareDNComparer.Equals(xArray[i], yArray[i], schema))
					{
						return false;
					}
				}

				return true;
			}
			else
			{
				return SchemaAwareDNComparer.Equals(x.RdnPart, y.RdnPart, schema);
			}
		}

		/// <summary>
		/// Compares the specified RdnParts for equality.
		/// </summary>
		/// <param name="x">The first Rdn part to compare.</param>
		/// <param name="y">The second Rdn part to compare.</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		/// <returns>true when Rdn parts are equal; otherwise, false.</returns>
		private static bool Equals(RdnPart x, RdnPart y, INtdsSchema schema)
		{
			if (!StringComparer.OrdinalIgnoreCase.Equals(x.Type, y.Type))
			{
				return false;
			}
			else
			{
				return schema.GetAttributeType(x.Type).NtdsAttributeSyntax.Equals(x.Value, y.Value);
			}
		}

		/// <summary>
		/// Gets hash code of the specified DN.
		/// </summary>
		/// <param name="obj">The DN to caculate hafh code for.</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		/// <returns>Hash code of the DN.</returns>
		private static int GetHashCode(DN obj, INtdsSchema schema)
		{
			// XOR-combining the RDN hashes makes the DN hash independent of RDN order, so DNs
			// whose RDNs are reordered hash alike; equal DNs still always hash alike.
			int hash = 0x2052D01B; // just a differ

			foreach (Rdn rdn in obj.Rdns)
			{
				hash ^= SchemaAwareDNComparer.GetHashCode(rdn, schema);
			}

			return hash;
		}

		/// <summary>
		/// Gets hash code of the specified Rdn.
		/// </summary>
		/// <param name="obj">The Rdn to caculate hafh code for.</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		/// <returns>Hash code of the Rdn.</returns>
		private static int GetHashCode(Rdn obj, INtdsSchema schema)
		{
			const int c1 = 0x4106DE6B // just a differ
				;

			int hash = c1;

			if (obj.IsMultivalued)
			{
				System.Collections.ObjectModel.Collection<RdnPart> parts = obj.Parts;
				RdnPart[] array = new RdnPart[parts.Count];
				parts.CopyTo(array, 0);
				Array.Sort(array);

				for (int i = 0; i < array.Length; ++i)
				{
					hash ^= SchemaAwareDNComparer.GetHashCode(array[i], schema);
				}
			}
			else
			{
				hash ^= SchemaAwareDNComparer.GetHashCode(obj.RdnPart, schema);
			}

			return hash;
		}

		/// <summary>
		/// Gets hash code of the specified RdnPart.
		/// </summary>
		/// <param name="obj">The RdnPart to caculate hafh code for.</param>
		/// <param name="schema">The schema used for type-depended comparison.</param>
		/// <returns>Hash code of the RdnPart.</returns>
		private static int GetHashCode(RdnPart obj, INtdsSchema schema)
		{
			// The value part is hashed by the attribute's syntax, so values the syntax treats as
			// equal give equal hashes, keeping GetHashCode consistent with Equals.
			return 0x2552616E // just a differ
				^ (StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Type))
				^ schema.GetAttributeType(obj.Type).NtdsAttributeSyntax.GetHashCode(obj.Value);
		}
	}
}
