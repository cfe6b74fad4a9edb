using Daldalio.Adaxes.Web.Core.Common;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;

    /// <summary>
    /// Represents a property of a directory schema.
    /// </summary>
    public class DirectorySchemaProperty
    {
        private readonly string name;
        private readonly string displayName;
        private readonly DirectoryPropertyType propertyType;
        private readonly DirectorySchemaPropertyOptions options;
        /// <summary>
        /// No check relates the two bounds; either may be null, which means no limit on that side.
        /// </summary>
        private readonly int? minRange;
        private readonly int? maxRange;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySchemaProperty"/> class
        /// with the specified parameters.
        /// </summary>
        /// <param name="name">The name of the directory schema property.</param>
        /// <param name="displayName">The display name of the directory schema property.</param>
        /// <param name="propertyType">The type of the directory schema property.</param>
        /// <param name="options">
        /// A combination of <see cref="DirectorySchemaPropertyOptions"/> values.
        /// </param>
        /// <param name="minRange">
        /// The minimum value for the number data type of the directory schema property.
        /// </param>
        /// <param name="maxRange">
        /// The maximum value for the number data type of the directory schema property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="displayName"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> is <see cref="String.Empty"/>. -or-
        /// <paramref name="displayName"/> is <see cref="String.Empty"/>.
        /// </exception>
        public DirectorySchemaProperty(string name, string displayName,
            DirectoryPropertyType propertyType, DirectorySchemaPropertyOptions options,
            int? minRange, int? maxRange)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));

            this.name = name;
            this.displayName = displayName;
            this.propertyType = propertyType;
            this.options = options;
            this.minRange = minRange;
            this.maxRange = maxRange;
        }

        /// <summary>
        /// Gets the name of the directory schema property.
        /// </summary>
        /// <value>The name of the directory schema property.</value>
        public string Name => name;

        /// <summary>
        /// Gets the display name of the directory schema property.
        /// </summary>
        /// <value>The display name of the directory schema property.</value>
        public string DisplayName => displayName;

        /// <summary>
        /// Gets the type of the directory schema property.
        /// </summary>
        /// <value>The type of the directory schema property.</value>
        public DirectoryPropertyType PropertyType => propertyType;

        /// <summary>
        /// Gets a combination of <see cref="DirectorySchemaPropertyOptions"/> values.
        /// </summary>
        /// <value>
        /// A combination of <see cref="DirectorySchemaPropertyOptions"/>
        /// values.
        /// </value>
        public DirectorySchemaPropertyOptions Options => options;

        /// <summary>
        /// Gets the minimum value for the number data type of the directory schema
        /// property.
        /// </summary>
        /// <value>
        /// The minimum value for the number data type of the directory schema property.
        /// </value>
        public int? MinRange => minRange;

        /// <summary>
        /// Gets the maximum value for the number data type of the directory schema
        /// property.
        /// </summary>
        /// <value>
        /// The maximum value for the number data type of the directory schema property.
        /// </value>
        public int? MaxRange => maxRange;
    }
}
