/*
 * Tests whether a value's runtime type is exactly a given type.
 */
using System;

namespace Daldalio.Spml2Library.Utils
{
    internal class InstanceOfTypeChecker<T>
    {
        private Type type;

        public InstanceOfTypeChecker(Type type)
        {
            this.type = type;
        }

        public bool IsInstanceOfType(T instance)
        {
            if (instance == null)
            {
                return false;
            }
            // Exact match only: subclasses of the type give false, and so does null.
            return (instance.GetType() == type);
        }
    }
}
