namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Provides a way to map a server property to a client property name. Normally the property name in the <see cref="ClientPropertyAttribute"/>
    /// is assumed to be the same as the server property name. This attribute is used in cases when that assumption is not true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientPropertyNameAttribute : Attribute
    {
        private string propertyName;

        /// <summary>
        /// Creates a new instance of <see cref="ClientPropertyNameAttribute"/>.
        /// </summary>
        /// <param name="propertyName">
        /// The mapped name of the client property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="propertyName"/> is a null reference.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown when <paramref name="propertyName"/> is an empty string.
        /// </exception>
        public ClientPropertyNameAttribute(string propertyName)
        {
            // A null name throws ArgumentNullException and an empty one throws ArgumentException,
            // so PropertyName is never null or empty afterwards.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            this.propertyName = propertyName;
        }

        /// <summary>
        /// Gets the mapped name of the client property.
        /// </summary>
        public string PropertyName
        {
            // This name replaces the server property name when the property is sent to the client.
            get { return propertyName; }
        }
    }
}
