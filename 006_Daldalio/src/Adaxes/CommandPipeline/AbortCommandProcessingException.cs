/*
 * Defines a COMException-derived exception that the command pipeline raises to abort a command;
 * each constructor passes its message, inner exception or error code unchanged to the base class.
 */
using System;
using COMPlusException = System.Runtime.InteropServices.COMException;

namespace Daldalio.Adaxes.CommandPipeline
{
  /// <summary>
  /// Exception raised when command execution should be aborted by command pipeline.
  /// </summary>
  public class AbortCommandProcessingException : COMPlusException
  {
    public AbortCommandProcessingException()
      : base()
    {
    }

    public AbortCommandProcessingException(string message)
      : base(message)
    {
    }

    public AbortCommandProcessingException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// The errorCode becomes the exception's HRESULT through the COMException constructor.
    /// </summary>
    public AbortCommandProcessingException(string message, int errorCode)
      : base(message, errorCode)
    {
    }
  }

}
