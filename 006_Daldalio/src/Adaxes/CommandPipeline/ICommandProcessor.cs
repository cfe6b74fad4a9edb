/*
 * A named pipeline processor with an Id, set up by Init, given commands through Preprocess and
 * Postprocess, and stopped by Shutdown.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.CommandPipeline;

public interface ICommandProcessor
{
    Guid Id { get; }
    string Name { get; }

    void Init(InitializationContext context);
    void Shutdown();
    void Preprocess(ICommand command);
    void Postprocess(ICommand command);
}
