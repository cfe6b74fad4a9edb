/*
 * Declares a pluggable command checker: CanCheck decides whether it applies to a command,
 * Preprocess and Postprocess take the command, and a flag covers commands from the service.
 */
using Daldalio.Adaxes.CommandPipeline;

namespace Daldalio.Adaxes.AccessControl
{
	public interface ICommandChecker
	{
		bool ShouldCheckCommandFromService { get; }
		bool CanCheck(ICommand command);
		void Preprocess(ICommand command);
		void Postprocess(ICommand command);
	}
}
