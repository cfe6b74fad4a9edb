/*
 * Lets an exception produce a copy of itself wrapping a given inner exception.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    public interface ICloneableException
    {
        Exception Clone( Exception innerException );
    }
}
