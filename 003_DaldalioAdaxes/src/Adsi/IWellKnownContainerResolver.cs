namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Is used to get the path of a well-known object of the configuration set by its friendly alias.
    /// </summary>
    public interface IWellKnownContainerResolver
    {
        /// <summary>
        /// Checks if a container alias is valid for resolving into a path.
        /// </summary>
        /// <param name="containerName">
        /// Name of a well-known item to be resolved.
        /// For possible values, see <see cref="BackendContainerAlias"/>.
        /// </param>
        /// <returns>true if the alias is valid, otherwise false.</returns>
        bool IsWellKnown(string containerName);

        /// <summary>
        /// Resolves a container alias into path.
        /// </summary>
        /// <param name="containerName">
        /// A well-known alias to be resolved.
        /// </param>
        /// <returns>The object path.</returns>
        string Resolve(string containerName);
    }
}
