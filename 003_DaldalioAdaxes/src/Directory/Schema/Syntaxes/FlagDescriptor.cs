/*
 * Pairs a flag value with either a literal display name or a localization resource id. Each
 * constructor sets exactly one of the two, and the struct compares and hashes by value.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   internal readonly struct FlagDescriptor<T> where T : struct
	{
		private readonly T flag;
		private readonly string displayName;
      private readonly InjectableResourceId? resourceId;

		public FlagDescriptor(T flag, string displayName)
		{
			this.flag = flag;
			this.displayName = displayName;
         this.resourceId = null;
		}

      public FlagDescriptor(T flag, InjectableResourceId resourceId)
      {
         this.flag = flag;
         this.displayName = null;
         this.resourceId = resourceId;
      }

	   public override bool Equals(object obj)
	   {
		   if (obj is FlagDescriptor<T>)
		   {
			   var other = (FlagDescriptor<T>)obj;
			   return this.Equals(other);
		   }
		   return false;
	   }

	   public override int GetHashCode()
	   {
         unchecked
         {
            // The hash mixes the flag with whichever label is set, matching Equals, and unchecked
            // lets the multiplication by 397 wrap instead of throwing.
            return resourceId.HasValue
               ? (flag.GetHashCode() * 397) ^ resourceId.GetHashCode()
               : (flag.GetHashCode() * 397) ^ displayName.GetHashCode();
         }
	   }

		public T Flag => flag;
		public string DisplayName => displayName;
      public InjectableResourceId? ResourceId => resourceId;

      public bool Equals(FlagDescriptor<T> other)
      {
         // All three fields must match, so the same flag with a name and the same flag with a
         // resource id are different descriptors.
         return EqualityComparer<T>.Default.Equals(flag, other.flag)
            && string.Equals(displayName, other.displayName)
            && resourceId == other.resourceId;
      }
   }
}
