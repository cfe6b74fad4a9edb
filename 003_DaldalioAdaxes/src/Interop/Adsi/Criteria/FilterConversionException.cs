/*
 * Exception type with the four standard constructors, including the protected serialization one
 * used when a Serializable exception is rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
   [Serializable]
   public class FilterConversionException : Exception
   {
      public FilterConversionException()
      {
      }

      public FilterConversionException(string message) : base(message)
      {
      }

      public FilterConversionException(string message, Exception innerException) : base(message, innerException)
      {
      }

      protected FilterConversionException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
