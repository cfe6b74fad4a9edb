using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Represents Azure AD group type syntax.
	/// </summary>
	internal class AzureADGroupTypeSyntax : Int32Syntax
	{
		/// <summary>
		/// Gets the type of the syntax.
		/// </summary>
		/// <value>Syntax type.</value>
		public override SyntaxType Type => SyntaxType.AzureADGroupType;

		/// <summary>
		/// Converts an adsi value to display string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="context">Localization context.</param>
		/// <returns>Result of the conversion</returns>
		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			// Unboxing needs a value boxed with the enum's underlying type. Any value other than
			// the four listed members, including combined bits, shows as Unknown.
			switch ((AzureADGroupType)value)
			{
				case global::Daldalio.Adaxes.Interop.Adsi.AzureADGroupType.Microsoft365:
					return context.GetString(InjectableResourceId.Microsoft365);
				case global::Daldalio.Adaxes.Interop.Adsi.AzureADGroupType.Distribution:
					return context.GetString(InjectableResourceId.Distribution);
				case global::Daldalio.Adaxes.Interop.Adsi.AzureADGroupType.MailEnabledSecurity:
					return context.GetString(InjectableResourceId.MailEnabledSecurity);
				case global::Daldalio.Adaxes.Interop.Adsi.AzureADGroupType.Security:
					return context.GetString(InjectableResourceId.Security);
				default:
					return context.GetString(InjectableResourceId.Unknown);
			}
		}
	}
}
