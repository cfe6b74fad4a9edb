/*
 * Carries a filter event's result as either a literal filter string or an asynchronous filter
 * builder. Setting either property clears the other.
 */
using System;

using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Common.UserControls
{
   public class SearchFilterBuildEventArgs : EventArgs
   {
      private string resultFilter;
      private AsyncFilterBuilder resultAsyncFilterBuilder;

      public string ResultFilter
      {
         get { return resultFilter; }
         set
         {
            resultFilter = value;
            resultAsyncFilterBuilder = null;
         }
      }

      //A Filter builder which is used in case ResultFilter is null.
      public AsyncFilterBuilder ResultAsyncFilterBuilder
      {
         get { return resultAsyncFilterBuilder; }
         set
         {
            resultAsyncFilterBuilder = value;
            // Choosing a builder discards any literal filter set before.
            resultFilter = null;
         }
      }
   }
}
