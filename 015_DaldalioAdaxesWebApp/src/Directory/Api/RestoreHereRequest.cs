/*
 * Describes restoring an object into a target container. The object and container keys are
 * required, the new name is optional, and a flag says whether to check that the recycle bin is
 * enabled. All values are fixed at construction.
 */
using Daldalio.Adaxes.Models;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class RestoreHereRequest
  {
    private readonly DirectoryObjectKey objectToRestore;
    private readonly DirectoryObjectKey targetContainer;
    private readonly string newName;
    private readonly bool checkRecycleBinEnabled;

    public RestoreHereRequest(DirectoryObjectKey objectToRestore,
      DirectoryObjectKey targetContainer, string newName, bool checkRecycleBinEnabled)
    {
      this.objectToRestore = objectToRestore;
      this.targetContainer = targetContainer;
      this.newName = newName;
      this.checkRecycleBinEnabled = checkRecycleBinEnabled;
    }

    [Required]
    public DirectoryObjectKey ObjectToRestore
    {
      get { return this.objectToRestore; }
    }
    [Required]
    public DirectoryObjectKey TargetContainer
    {
      get { return this.targetContainer; }
    }
    /// <summary>
    /// It has no Required attribute, so a null or empty name passes model validation.
    /// </summary>
    public string NewName
    {
      get { return this.newName; }
    }
    public bool CheckRecycleBinEnabled
    {
      get { return this.checkRecycleBinEnabled; }
    }
  }
}
