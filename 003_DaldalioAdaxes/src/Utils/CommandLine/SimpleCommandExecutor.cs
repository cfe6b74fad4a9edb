namespace Daldalio.Adaxes.Utils.CommandLine
{
    /// <summary>
    /// Represents command executor.
    /// </summary>
    public delegate void SimpleCommandExecutor();
}
