/*
 * Orders Microsoft 365 services by display name using the current culture's string rules. The
 * interface and concrete service types both go through one shared comparison.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;


namespace Daldalio.Adaxes.Adsi.Microsoft365
{
   internal class AdmM365ServiceComparer : IComparer<AdmM365Service>, IComparer<IAdmM365Service>
   {
      private const int lessResult  = -1;
      private const int equalResult = 0;
      private const int greaterResult = 1;

      public int Compare(IAdmM365Service x, IAdmM365Service y)
      {
         return CompareCore(x, y);
      }

      public int Compare(AdmM365Service x, AdmM365Service y)
      {
         return CompareCore(x, y);
      }

      public static AdmM365ServiceComparer Instance
      {
         get
         {
            return instance;
         }
      }

      /// <summary>
      /// Identical references, including two nulls, compare equal. A single null sorts before any
      /// service, so nulls come first in sorted arrays.
      /// </summary>
      private static int CompareCore(IAdmM365Service x, IAdmM365Service y)
      {
         if (x == y)
         {
            return equalResult;
         }

         if (x == null)
         {
            return lessResult;   // null is less
         }

         if (y == null)
         {
            return greaterResult;
         }

         return StringComparer.CurrentCulture.Compare(x.ServiceDisplayName, y.ServiceDisplayName);
      }

      /// <summary>
      /// A single shared instance, exposed through Instance; the comparer holds no state.
      /// </summary>
      private static readonly AdmM365ServiceComparer instance =
         new AdmM365ServiceComparer();
   }
}
