/*
 * Pipelined form of the built-in object container: instead of restoring directly, each restore
 * call is wrapped in a RestoreBuiltinObjectPipelinedOperation and run through ExecuteOperation.
 * The operation builds a RestoreBuiltinObjectAction command targeting the non-pipelined object,
 * with the source path set only for single-object restore. It keeps the command's result so that
 * RestoreBuiltinObject can return it.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.CommandPipeline.Actions;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
    using Daldalio.Adaxes.Utils;

    [ComVisible(true)]
    public class AdmBuiltinObjectContainerPipelined : AdmContainerPipelined, IAdmBuiltinObjectContainer
    {
        public AdmBuiltinObjectContainerPipelined(AdmBuiltinObjectContainer nonPipelinedObject) : base(nonPipelinedObject)
        { }

        public void RestoreBuiltinObjects()
        {
            RestoreBuiltinObjectPipelinedOperation operation = new RestoreBuiltinObjectPipelinedOperation(this);
            ExecuteOperation(operation, false);
        }

        public object RestoreBuiltinObject(string sourcePath)
        {
            // The path is checked here as well as in the non-pipelined class, so a null or empty
            // value fails before any operation is built.
            ExceptionHelper.ThrowIfNullOrEmpty(sourcePath, "sourcePath");
            RestoreBuiltinObjectPipelinedOperation operation = new RestoreBuiltinObjectPipelinedOperation(this, sourcePath);
            ExecuteOperation(operation, false);

            // ResultObject is filled by ProcessResult from the command's Result; the field stays
            // null until ProcessResult runs.
            return operation.ResultObject;
        }

        private class RestoreBuiltinObjectPipelinedOperation : PipelinedObjectOperation
        {
            private readonly string builtinObjectPath;

            private object resultObject;

            public RestoreBuiltinObjectPipelinedOperation(AdmObjectPipelined parentObject) : base(parentObject)
            {
                // Used by RestoreBuiltinObjects; the command then carries a null
                // BuiltinObjectPath.
                builtinObjectPath = null;
            }

            public RestoreBuiltinObjectPipelinedOperation(AdmObjectPipelined parentObject, string builtinObjectPath)
                : base(parentObject)
            {
                this.builtinObjectPath = builtinObjectPath;
            }

            public object ResultObject
            {
                get
                {
                    return resultObject;
                }
            }

            protected override string BuildOperationNameWithoutCommand()
            {
                // The operation name comes from an action with no BuiltinObjectPath set, so it is
                // the same for whole-container and single-object restores.
                RestoreBuiltinObjectAction action =
                    new RestoreBuiltinObjectAction(ParentObject.ObjectInfo.ClientContext, false);

                ICommand command = action.ToCommand(
                    ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
                return BuildOperationName(command);
            }

            protected override Adaxes.CommandPipeline.ICommand CreateCommand(bool resolveValueRefs)
            {
                return
                    new RestoreBuiltinObjectAction(ParentObject.ObjectInfo.ClientContext, false)
                    {
                        BuiltinObjectPath = builtinObjectPath
                    }.ToCommand(
                        ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(Daldalio.Adaxes.CommandPipeline.ICommand command)
            {
                resultObject = command.Result;
            }
        }
    }
}
