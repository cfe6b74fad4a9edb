/*
 * Wraps a directory container so that objects can be created, copied, restored from deletion and
 * moved into it. Every operation reaches the native object through the Adaptee inherited from
 * DirectoryObject<IAdmTop> and wraps the resulting native object with Context.ObjectCreator.
 * Restore and move run through ExecuteTaskSafe, which yields an OperationResult. A restore under a
 * new name first finds the deleted object in a tombstone search rooted at the nearest domain
 * component of this container, because the schema's naming attribute for that object's class is
 * needed to build the new RDN. The nested MoveHereOperation holds the moved object's resulting DN
 * and turns one generic directory refusal into more specific errors.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
      /// <summary>
      /// A wrapper over the ADSI container (<see cref="IAdmContainer"/> native interface)
      /// which is a directory object which contains other objects.
      /// </summary>
      [ServiceRegistration(typeof(IDirectoryContainer))]
      public class DirectoryContainer : DirectoryObject<IAdmTop>, IDirectoryContainer
      {
            /// <summary>
            /// Initializes a new instance of the <see cref="DirectoryContainer"/> class.
            /// </summary>
            /// <param name="adaptee">The underlying <see cref="IAdmTop"/> object to wrap.</param>
            /// <param name="context">The context used for creating the wrapper.</param>
            public DirectoryContainer(IAdmTop adaptee, AdmTopAdapterContext context)
                  : base(adaptee, context)
            {
            }

            /// <inheritdoc />
            public IDirectoryObject CreateHere(string objectName, string objectType)
            {
                  // A null name throws, but an empty name is not rejected here and is passed on to
                  // the schema-built RDN.
                  if (objectName == null)
                        throw new ArgumentNullException(nameof(objectName));
                  objectType.ThrowIfNullOrEmpty(nameof(objectType));

                  // The caller passes only a bare name. The RDN is built from the schema's naming
                  // attribute for objectType, so a class named by cn and the name Sales give a
                  // cn-based RDN for Sales.
                  string rdnNameString = GetRdnName(objectType, objectName);

                  // Creating through the container only makes the object in the property cache.
                  // The returned wrapper must have its properties set and then be committed by the
                  // caller.
                  IAdmTop createdObject = (IAdmTop)((IADsContainer)Adaptee).Create(objectType, rdnNameString);
                  return Context.ObjectCreator.Create<IDirectoryObject>(createdObject, Context);
            }

            /// <inheritdoc />
            public IDirectoryObject CopyHere(IDirectoryObject source)
            {
                  ArgumentNullException.ThrowIfNull(source);
                  // The source must expose its native object through IRawAdapteeProvider<IAdmTop>.
                  // Any other IDirectoryObject implementation fails this cast with
                  // InvalidCastException.
                  IAdmTop rawObjectToCopy = ((IRawAdapteeProvider<IAdmTop>)source).Adaptee;

                  // Passing null as the new name makes the copy keep the source object's RDN.
                  IAdmTop copiedObject = (IAdmTop)((IADsContainer)Adaptee).CopyHere(rawObjectToCopy.ADsPath, null);

                  return Context.ObjectCreator.Create<IDirectoryObject>(copiedObject, Context);
            }

            /// <inheritdoc />
            public Task<OperationResult> RestoreHereAsync(DirectoryObjectKey objectToRestore, string newName)
            {
                  if (objectToRestore == null)
                        throw new ArgumentNullException(nameof(objectToRestore));

                  // The native restore call takes the deleted object's ADsPath, not the key
                  // itself.
                  string objectPath = objectToRestore.ToAdsPath().ToString();

                  // newRdnName stays null unless a non-empty newName was given and the deleted
                  // object was found in the tombstone search. In that case the object is restored
                  // under its existing name.
                  string newRdnName = null;
                  if (!string.IsNullOrEmpty(newName))
                  {
                        DirectoryObjectDto deletedObjectDto = FindDeletedObject(objectToRestore);
                        if (deletedObjectDto != null)
                        {
                              // The object class of the deleted object, not of this container,
                              // decides which naming attribute the new RDN uses.
                              newRdnName = GetRdnName(deletedObjectDto.ObjectType, newName);
                        }
                  }

                  var administrativeContainer = this.GetAdapteeAs<IAdmContainer>();
                  // restoredObj is assigned inside the first lambda and read by the second, so the
                  // result DN can only be computed after the restore delegate has run. If the
                  // restore never returns an object, the result DN is null.
                  IAdmTop restoredObj = null;
                  return ExecuteTaskSafe(() => restoredObj = administrativeContainer.RestoreHere(objectPath, newRdnName, true),
                        "IAdmContainer.RestoreHere", () => restoredObj == null ? null : GetObjectDN(restoredObj));
            }

      /// <inheritdoc />
            public async Task<OperationResult> MoveHereAsync(IDirectoryObject movingObject)
            {
                  if (movingObject == null)
                        throw new ArgumentNullException(nameof(movingObject));

                  // The same native object serves as the destination container. MoveHereOperation
                  // needs it both for the move and for the diagnostic checks that run after a
                  // failure.
                  var admContainer = (IADsContainer)Adaptee;
                  IAdmTop movingAdmTopObject = ((IRawAdapteeProvider<IAdmTop>)movingObject).Adaptee;
                  var moveOpItem = new MoveHereOperation(admContainer, movingAdmTopObject, this);
                  // ExecuteTaskSafe runs the operation's method, which records the moved object's
                  // DN as a side effect on moveOpItem.
                  var operationResult = await ExecuteTaskSafe(moveOpItem.GetMoveObjectDelegate, "AdmTopWrapper.MoveHereAsync")
                        .ConfigureAwait(false);

                  // When the move recorded no path, the result falls back to the moving object's
                  // DN as the wrapper reports it.
                  operationResult.ActualObjectDN = string.IsNullOrEmpty(moveOpItem.MovedObjectPath) ? 
                        movingObject.GetObjectDN() : moveOpItem.MovedObjectPath;
                  return operationResult;
            }

            private DirectoryObjectDto FindDeletedObject(DirectoryObjectKey objectToRestore)
            {
                  // The search is deep, from the domain root or the root DSE, because a deleted
                  // object no longer sits under its former container.
                  IDirectorySearcher searcher = GetBaseSearchObject().FindChildObject(true);
                  searcher.CreateObjectParameters = new CreateDirectoryObjectDtoParameters();
                  // Tombstone must be set, or deleted objects are excluded from the search.
                  searcher.Tombstone = true;
                  searcher.Criteria = objectToRestore.ToCriteria();
                  // Only the first match is used, so the size limit stops the search after one
                  // result.
                  searcher.SizeLimit = 1;

                  DirectoryObjectDto[] objectsFound;
                  // The result is disposed before returning, so everything needed is first copied
                  // out with GetAll.
                  using (var searchResult = searcher.Execute())
                  {
                        objectsFound = searchResult.GetAll();
                  }

                  return (objectsFound.Length == 0) ? null : objectsFound[0];
            }

            /// <summary>
            /// Returns the object at the lowest dc RDN of this container's DN. For
            /// CN=Users,DC=example,DC=com, the loop strips CN=Users and stops at DC=example,DC=com,
            /// not at DC=com.
            /// </summary>
            private IDirectoryObject GetBaseSearchObject()
            {
                  // Find object domain name by object path, remove CN, OU etc, find DC part, form new path by this part.
                  var objectPath = new DN(GetObjectDN());
                  // If the container itself is a dc object, the loop body never runs and the
                  // container's own DN is used.
                  while (!objectPath.Leaf.RdnPart.Type.Equals("dc", StringComparison.OrdinalIgnoreCase))
                  {
                        objectPath = objectPath.Parent;
                        if (objectPath.Rdns.Count == 0) // If method is not applicable to current directory, use Root.
                              return Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);
                  }

                  return Context.DirectoryObjectProvider.GetObject(new DNDirectoryObjectKey(objectPath));
            }

            private string GetRdnName(string objectTypeName, string name)
            {
                  // SchemaOps.GetObjectClass looks up the class by name, and its
                  // RdnAttribute.ItemName supplies the attribute type of the RDN.
                  Rdn nameRdn = new Rdn(Context.SchemaOps.GetObjectClass(objectTypeName).RdnAttribute.ItemName, name);

                  return nameRdn.ToString();
            }

            /// <summary>
            /// Represents move here operation information.
            /// </summary>
            private class MoveHereOperation
            {
                  /// <summary>
                  /// The destination container, cast from the owner's adaptee. The diagnostic
                  /// checks also read its ADsPath and class.
                  /// </summary>
                  private readonly IADsContainer admContainer;
                  private readonly IAdmTop movingObject;
                  /// <summary>
                  /// Kept only to reach owner.Context.SchemaOps for the superiors check.
                  /// </summary>
                  private readonly DirectoryContainer owner;
                  /// <summary>
                  /// Stays null until MoveHere succeeds, which is what MoveHereAsync tests for its
                  /// fallback.
                  /// </summary>
                  private string movedObjectPath;

                  public MoveHereOperation(IADsContainer admContainer, IAdmTop movingObject, DirectoryContainer owner)
                  {
                        this.admContainer = admContainer;
                        this.movingObject = movingObject;
                        this.owner = owner;
                  }

                  /// <summary>
                  /// Despite its name, this is the delegate body itself: it performs the move and
                  /// records the destination DN taken from the moved object's ADsPath.
                  /// </summary>
                  public void GetMoveObjectDelegate()
                  {
                        try
                        {
                              IAdmTop movedObject = (IAdmTop)admContainer.MoveHere(movingObject.ADsPath, null);
                              movedObjectPath = new AdsPath(movedObject.ADsPath).DN;
                        }
                        catch (COMException comEx)
                        {
                              // Only the unwilling-to-perform error is examined further. Every
                              // other COM error, and this one when neither check applies, is
                              // rethrown unchanged by the bare throw below.
                              if (comEx.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_UNWILLING_TO_PERFORM))
                              {
                                    // The self-move check runs before the superiors check, so
                                    // moving an object under itself is reported as such even if
                                    // its class would also be disallowed there.
                                    if (IsObjectBeingMovedToItSelf())
                                    {
                                          // We do this check rarely since it's quite expensive.
                                          throw new DirectoryComException(Resources.Strings.ErrorObjectCanNotBeMovedToItself, comEx.ErrorCode);
                                    }
                                    if (!CanBeMovedToContainer())
                                    {
                                          // We do this check here because we have a particular ADSI error.
                                          throw new DirectoryComException(Resources.Strings.ErrorObjectCanNotBeMoved, comEx.ErrorCode);
                                    }
                              }
                              throw;
                        }
                  }

                  public string MovedObjectPath => movedObjectPath;

                  // Tries to check if we are trying to move a container to inside of itself.
                  private bool IsObjectBeingMovedToItSelf()
                  {
                        if (admContainer == null)
                              return false;

                        try
                        {
                              IAdmTop dest = (IAdmTop)admContainer;
                              AdsPath destPath = new AdsPath(dest.ADsPath);
                              // Paths that are not DN-based, such as GUID paths, cannot be
                              // compared by walking parents, so the check gives up with false.
                              if (destPath.PathType != AdsPathType.DN)
                                    return false;
                              DN destinationDN = new DN(destPath.DN);

                              AdsPath objPath = new AdsPath(movingObject.ADsPath);
                              if (objPath.PathType != AdsPathType.DN)
                                    return false;
                              DN moveObjectDN = new DN(objPath.DN);

                              DN currentDN = destinationDN;
                              // The loop ends once Parent has removed the last RDN, so each
                              // ancestor up to the top-level component is compared once.
                              while (currentDN.Rdns.Count > 0)
                              {
                                    if (currentDN.Equals(moveObjectDN))
                                          return true;

                                    currentDN = currentDN.Parent;
                              }

                              return false;
                        }
                        catch (COMException)
                        {
                              return false;
                        }
                        catch (System.FormatException)
                        {
                              return false;
                        }
                        catch (ArgumentException)
                        {
                              return false;
                        }
                  }

                  // Tries to check if movingObject could be moved to specified container.
                  private bool CanBeMovedToContainer()
                  {
                        // A false result here does not end the check quietly:
                        // GetMoveObjectDelegate then throws the cannot-be-moved error.
                        if (admContainer == null)
                              return false;

                        try
                        {
                              ObjectClass movedObjectClass = owner.Context.SchemaOps.GetObjectClass(movingObject.Class);
                              IAdmTop dest = (IAdmTop)admContainer;
                              return movedObjectClass.IsInPossibleSuperiors(dest.Class);
                        }
                        catch (DirectorySchemaItemNotFoundException)
                        {
                              return false;
                        }
                  }
            }
      }
}
