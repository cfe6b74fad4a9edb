/*
 * Handles distinguished-name attributes of a syntax type fixed at construction, and shows them as
 * names with a path resolved through the stored service context.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   internal class DNSyntax : StringBaseSyntax
   {
      private readonly SyntaxType type;
      private readonly IAdmServiceContext serviceContext;

      public DNSyntax(SyntaxType type, IAdmServiceContext serviceContext)
      {
         this.type = type;
         this.serviceContext = serviceContext;
      }

      public override SyntaxType Type => type;

	   protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_DN_STRING;
		}
		
      protected override string ToDisplayStringCore(object value, LocalizationContext context)
      {
         if (context == null)
            throw new ArgumentNullException("context");

         string dn = ToStringCore(value, context);

         // Null or empty names are returned as they are, without resolution.
         if (string.IsNullOrEmpty(dn))
            return dn;

         try
         {
            return DisplayNameBuilder.GetNameWithPath(dn, serviceContext);
         }
         catch (InvalidDNException)
         {
            // A value that is not a valid DN is shown raw instead of making the display fail.
            return dn;
         }
      }

      /// <summary>
      /// Exposed so that subclasses can resolve names through the same context.
      /// </summary>
      protected IAdmServiceContext ServiceContext => serviceContext;
   }
}
