/*
 * Exception type for value reference resolution, with constructors for no details, a message, or a
 * message plus the inner exception.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

public class ResolveValueReferencesException : Exception
{
	public ResolveValueReferencesException()
	{
	}

	public ResolveValueReferencesException(string message) : base(message)
	{
	}

	public ResolveValueReferencesException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
