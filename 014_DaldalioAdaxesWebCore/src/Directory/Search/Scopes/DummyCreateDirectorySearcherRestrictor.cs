using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System.Collections.Generic;

    using Adaxes.Directory.Criteria;

    using Utils;

    /// <summary>
    /// Represents a restrictor which doesn't actually do any internal restriction.
    /// It just ensures that all object types that are accepted in the provided criteria are readable.
    /// </summary>
    public class DummyCreateDirectorySearcherRestrictor : CreateDirectorySearcherRestrictor
    {
        /// <summary>
        /// The set is kept by reference, so changes made later to the caller's set show up in this
        /// restrictor.
        /// </summary>
        private readonly HashSet<string> readableObjectTypes;

        /// <summary>
        /// Initializes the instance of <see cref="DummyCreateDirectorySearcherRestrictor"/>.
        /// </summary>
        /// <param name="readableObjectTypes">Object types that are acceptable in search criterias and are readable.</param>
        public DummyCreateDirectorySearcherRestrictor(HashSet<string> readableObjectTypes)
        {
            ExceptionHelper.ThrowIfNull(readableObjectTypes, nameof(readableObjectTypes));
            this.readableObjectTypes = readableObjectTypes;
        }

        /// <summary>
        /// Only limits criteria to readable types; nothing depends on the scope here.
        /// </summary>
        public override Criteria EnsureCriteriaSafe(Criteria criteria)
        {
            // UBCP defines what kind of search criterias are allowed to perform for each kind of search scope.
            // The web instance - any criteria we can perform.

            ExceptionHelper.ThrowIfNull(criteria, nameof(criteria));

            return EnsureCriteriaSafe(
                criteria,
                () => this.readableObjectTypes);
        }
    }
}
