/*
 * Exception type with the four standard constructors, including the protected serialization one
 * that the Serializable attribute needs to rebuild an instance from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory
{
   [Serializable]
   public class InvalidServerException : Exception
   {
      public InvalidServerException()
      {
      }

      public InvalidServerException(string message) : base(message)
      {
      }

      public InvalidServerException(string message, Exception innerException) : base(message, innerException)
      {
      }

      protected InvalidServerException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
