using System;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// OpenContentAttribute class.
    /// </summary>
    public class OpenContentAttribute
    {
        /// <summary>
        /// Both fields are set only by the constructor, so an instance never changes after it is
        /// built and is fit for use as a dictionary key.
        /// </summary>
        private readonly string name;
        private readonly string value;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenContentAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        public OpenContentAttribute(string name, string value)
        {
            // Empty strings are rejected as well as null, so Name and Value always hold at least
            // one character.
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
            ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

            this.name = name;
            this.value = value;
        }
        #endregion

        #region Public properties

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }
        #endregion

        #region Object overridden methods

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// True if current object is equal to the specified object; otherwise, false.
        /// </returns>
        /// <seealso cref="object.Equals(object)"/>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            var target = obj as OpenContentAttribute;

            if (target == null)
            {
                return false;
            }

            // Comparison is ordinal and case-sensitive, so "Name" and "name" are different
            // attributes.
            return
                StringComparer.Ordinal.Equals(Name, target.Name)
                && StringComparer.Ordinal.Equals(Value, target.Value);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The null checks cannot fire once the constructor has run, but they keep the hash
            // from throwing if the fields are ever made settable.
            unchecked
            {
                return
                    (Name == null ? 0 : StringComparer.Ordinal.GetHashCode(Name))
                    ^ (Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value));
            }
        }
        #endregion
    }
}
