namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// Where a deleted object stood before it was deleted.
    /// </summary>
    public class DeletedObjectInfo
    {
        public DeletedObjectInfo(string lastKnownParent, string lastKnownRdn, bool isConfigObject)
        {
            LastKnownParent = lastKnownParent;
            LastKnownRdn = lastKnownRdn;
            IsConfigObject = isConfigObject;
        }

        public string LastKnownParent { get; }
        public string LastKnownRdn { get; }
        public bool IsConfigObject { get; }
    }
}
