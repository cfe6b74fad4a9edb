/*
 * Defines one path segment that can merge with a following segment and navigate upward.
 */
namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal abstract class PathToken
    {
        public abstract bool Combine(PathToken anotherToken);

        public abstract string GetChildPartName();

        public abstract PathToken GetParentPart();
    }
}
