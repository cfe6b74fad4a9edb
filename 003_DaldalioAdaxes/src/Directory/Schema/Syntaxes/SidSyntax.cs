/*
 * Treats SID values as binary data whose text form is the SID string, and falls back to the
 * inherited BinarySyntax behaviour when a value does not parse as a SID.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	internal class SidSyntax : BinarySyntax
	{
		 public override SyntaxType Type { get { return SyntaxType.Sid; } }

		/// <summary>
		/// The buffer is sized from BinaryLength before GetBinaryForm writes into it at offset 0.
		/// Any failure, including a malformed string, goes to the base parser instead of reaching
		/// the caller.
		/// </summary>
		protected override byte[] FromString(string value, LocalizationContext context)
		{
			try
			{
				Sid sid = new Sid(value);
				byte[] rawSid = new byte[sid.BinaryLength];
				sid.GetBinaryForm(rawSid, 0);
				return rawSid;
			}
			catch (Exception)
			{
				return base.FromString(value, context);
			}
		}

		protected override string ToStringCore(byte[] value, LocalizationContext context)
		{
			try
			{
				return new Sid(value, 0).ToString();
			}
			catch (Exception)
			{
				return base.ToStringCore(value, context);
			}
		}

		/// <summary>
		/// Unlike ToStringCore, this catches only ArgumentException; other exceptions from Sid
		/// propagate to the caller.
		/// </summary>
		protected override string ToDisplayStringCore(byte[] value, LocalizationContext context)
		{
			try
			{
				return new Sid(value, 0).ToString();
			}
			catch (ArgumentException)
			{
				return base.ToDisplayStringCore(value, context);
			}
		}
	}
}
