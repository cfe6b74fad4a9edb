/*
 * A condition evaluated against a command, returning a bool.
 */
using Daldalio.Adaxes.CommandPipeline;

namespace Daldalio.Adaxes.BusinessRules;

public interface IConditionTest
{
    bool Test(ICommand command);
}
