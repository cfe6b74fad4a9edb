/*
 * Script context that forwards the target object, action, client context and run-as credential to
 * its base, and adds one read-write flag, ConditionIsMet, which stays false until something sets
 * it.
 */
using System.Net;

using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    public class ExecuteConditionScriptContext : ExecuteScriptContextActionConditionBase
    {
        private bool conditionIsMet;

        public ExecuteConditionScriptContext(IAdmTop targetObject, IAdmAction action, Daldalio.Adaxes.ClientContext clientContext, 
            NetworkCredential runAs)
            : base(targetObject, action, clientContext, runAs)
        {
        }

        public bool ConditionIsMet
        {
            get { return this.conditionIsMet; }
            set { this.conditionIsMet = value; }
        }
    }
}
