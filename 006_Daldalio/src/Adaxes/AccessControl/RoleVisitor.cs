/*
 * Runs a subclass's Visit on each role in turn and stops early once a Visit call has called
 * BreakVisiting.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.AccessControl
{
    internal abstract class RoleVisitor
    {
        public abstract void Visit(Role role);

        public void VisitAll(IEnumerable<Role> roles)
        {
            foreach (Role role in roles)
            {
                Visit(role);
                // Checked after each Visit, so the role that set the flag is fully visited;
                // nothing resets the flag afterwards.
                if (breakVisiting)
                {
                    return;
                }
            }
        }

        protected void BreakVisiting()
        {
            breakVisiting = true;
        }

        private bool breakVisiting;
    }
}
