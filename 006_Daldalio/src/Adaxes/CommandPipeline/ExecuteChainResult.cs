using System;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.CommandPipeline
{
    /// <summary>
    /// Represents the result of command chain execution.
    /// </summary>
    public struct ExecuteChainResult
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ExecuteChainResult"/>.
        /// </summary>
        internal ExecuteChainResult(bool succeeded, ICommand lastProcessedCommand)
        {
            this.succeeded = succeeded;
            // A clone of the command is stored, so later changes to the original do not affect the
            // result.
            this.lastProcessedCommand = lastProcessedCommand == null
                                            ? null
                                            : lastProcessedCommand.Clone(CloneCommandOptions.None);
        }

        /// <summary>
        /// Gets a value indicating whether the command chain execution succeeded.
        /// </summary>
        public bool Succeeded
        {
            get { return succeeded; }
        }

        /// <summary>
        /// Gets the last command that was processed in the command chain.
        /// </summary>
        public ICommand LastProcessedCommand
        {
            get { return lastProcessedCommand; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the current instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare with the current instance.</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            try
            {
                ExecuteChainResult other = (ExecuteChainResult)obj;
                // LastProcessedCommand is compared with ICommand's ==, which for an interface
                // means reference equality, so two results built from separate clones of one
                // command are unequal unless both are null.
                return
                    Succeeded == other.Succeeded &&
                    LastProcessedCommand == other.LastProcessedCommand;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals; a null command contributes 0.
            return Succeeded.GetHashCode() ^ (LastProcessedCommand == null ? 0 : LastProcessedCommand.GetHashCode());
        }

        public static bool operator ==(ExecuteChainResult a, ExecuteChainResult b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ExecuteChainResult a, ExecuteChainResult b)
        {
            return !a.Equals(b);
        }

        private readonly bool succeeded;
        private readonly ICommand lastProcessedCommand;
    }
}
