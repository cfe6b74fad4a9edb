/*
 * Contract that turns one core Request into its Response.
 */
namespace Daldalio.Spml2Library.Provider
{
    using Daldalio.Spml2Library.Messages.Core;

    public interface ISpmlExecutor
    {
        Response Execute(Request request);
    }
}
