/*
 * Lets an object set itself up from an InitObjectElement configuration entry.
 */
namespace Daldalio.Spml2Library.Configuration
{
    public interface IConfigurableObject
    {
        void Configure(InitObjectElement configurationElement);
    }
}
