using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Represents the syntax for group type IADs attribute.
	/// </summary>
	internal class GroupTypeSyntax : Int32Syntax
	{
		/// <summary>
		/// Gets the type of the syntax.
		/// </summary>
		/// <value>Syntax type.</value>
		public override SyntaxType Type => SyntaxType.GroupType;

		/// <summary>
		/// Converts an adsi value to display string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="context">Localization context.</param>
		/// <returns>Result of the conversion</returns>
		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			var flags = (ADS_GROUP_TYPE_ENUM)value;

			// The security bit is separate from the scope bits, so each scope maps to either its
			// security label or its distribution label.
			bool isSecurityEnabled = (flags & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED)
					== ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED;

			var stringify = new StringBuilder();

			// Scopes are tested in the order domain local, global, universal, and the first match
			// wins. If no scope bit is set, the result is an empty string.
			if ((flags & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP)
					== ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP)
			{
				stringify.Append(
					isSecurityEnabled
						? context.GetString(InjectableResourceId.LocalSecurity)
						: context.GetString(InjectableResourceId.LocalDistribution));
			}
			else if ((flags & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP)
					== ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP)
			{
				stringify.Append(
					isSecurityEnabled
						? context.GetString(InjectableResourceId.GlobalSecurity)
						: context.GetString(InjectableResourceId.GlobalDistribution));
			}
			else if ((flags & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)
					== ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)
			{
				stringify.Append(
					isSecurityEnabled
						? context.GetString(InjectableResourceId.UniversalSecurity)
						: context.GetString(InjectableResourceId.UniversalDistribution));
			}
			return stringify.ToString();
		}
	}
}
