/*
 * Wraps a non-empty text identifier so that it can act as a key whose equality and hash ignore
 * letter case. Equals uses ordinal case-insensitive comparison, and GetHashCode hashes with the
 * same comparer mixed with a fixed constant. Because of this pairing, "Corp.Example" and
 * "corp.example" land in the same bucket and compare equal. ToString returns the stored text
 * unchanged.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
   [Serializable]
   public class NtdsContextIdentifier
   {
      private string identifier;

      public NtdsContextIdentifier(string identifier)
      {
         // The value is validated by ExceptionHelper.ThrowIfNullOrEmpty before it is stored, so
         // Equals and GetHashCode can use the field without null checks.
         ExceptionHelper.ThrowIfNullOrEmpty(identifier, "identifier");
         this.identifier = identifier;
      }

      public override bool Equals(object obj)
      {
         NtdsContextIdentifier other = obj as NtdsContextIdentifier;
         if (other == null)
         {
            return false;
         }
         if (object.ReferenceEquals(other, this))
         {
            return true;
         }
         return StringComparer.OrdinalIgnoreCase.Equals(this.identifier, other.identifier);
      }

      public override int GetHashCode()
      {
         // The hash goes through the same OrdinalIgnoreCase comparer as Equals, so values that
         // differ only in case hash alike; unchecked keeps the XOR free of overflow checks.
         return unchecked(-491143774 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(identifier));
      }

      public override string ToString()
      {
         return identifier;
      }
   }
}
