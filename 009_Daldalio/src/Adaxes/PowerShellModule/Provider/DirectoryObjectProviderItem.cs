using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Management.Automation;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.DirectoryServices;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Strings = Daldalio.Adaxes.PowerShellModule.Resources.Strings;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
	/// <summary>
	/// Represents a particular active directory object.
	/// </summary>
	internal class DirectoryObjectProviderItem : DirectorySearchAwareProviderItem
	{
		/// <summary>
		/// Replaced after a successful SetProperty or ClearProperty with a fresh fetch holding only
		/// the touched properties, so later GetItemObject calls return that narrower object.
		/// </summary>
		private ADObject directoryObject;

		//---------------------------------------------------------
		#region Construction

		public DirectoryObjectProviderItem(ADObject directoryObject, IAdmService adaxesService, IPowerShellProvider provider,
		                                   NetworkCredential credential)
			: base(adaxesService, provider, credential)
		{
			this.directoryObject = directoryObject;
		}

		#endregion  //Construction

		/// <summary>
		/// Returns the provider-internal path of the item.
		/// </summary>
		protected override ProviderPath Path
		{
			get
			{
				// A null service means the item was reached through a direct ADS path, so the path
				// has no service host segment; otherwise the host's DNS name leads the path.
				if (AdaxesService == null)
				{
					//this is 'direct ads path'
					return new ProviderPath(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN);
				}

				return new ProviderPath(
					AdaxesService.DnsHostName,
					directoryObject.AdsPath.Server, 
					directoryObject.AdsPath.DN);
			}
		}

		protected override object GetItemObject()
		{
			return directoryObject;
		}

		/// <summary>
		/// Gets the objects that are in ths subtree.
		/// </summary>
		/// <param name="recurse">True - recurse into all of the object's children.
		/// False - do not recurse.</param>
		/// <param name="filter">LDAP filter. Cannot be <code>null</code>.</param>
		/// <param name="include">A list of LDAP filters - user can specify as many filters as they want. Can be <code>null</code>.</param>
		/// <param name="exclude">A list of LDAP filters - user can specify as many filters as they want. Can be <code>null</code>.</param>
		/// <param name="parameters">Additional cmdlet's parameters.</param>
		/// <returns></returns>
		protected override IEnumerable<ProviderItem> GetChildItemsImpl(
			bool recurse, string filter, Collection<string> include, Collection<string> exclude,
			GetChildrenParameters parameters)
		{
			Criteria criteria = BuildCriteria(filter, include, exclude);
			// The filter is applied by the search layer rather than the directory, so include and
			// exclude criteria are evaluated after objects come back.
			return ExecuteSearch(directoryObject.AdsPath.Server, directoryObject.AdsPath.Path, criteria,
			                     recurse ? ADSearchScope.Subtree : ADSearchScope.OneLevel,
			                     false /*adsi does not have ldap filtering capabilities*/, parameters);
		}

		/// <summary>
		/// Deletes the current item.
		/// </summary>
		/// <param name="recurse"></param>
		public override void Remove(bool recurse)
		{
			string path = Path.ToString(Provider.PathFormat);
			if (!this.Provider.ShouldProcess(path, "Remove"))
			{
				return;
			}

			// The prompt names the children only when recurse is set, because only then does the
			// delete flag remove the whole subtree.
			string askConfirmationMessage = recurse
			                                	? Strings.AreSureWantRemoveItemAndChildren
			                                	: Strings.AreSureWantRemove;

			// Force skips only this second prompt; ShouldProcess above still honours WhatIf and
			// Confirm.
			if (!this.Provider.Force && !this.Provider.ShouldContinue(path, askConfirmationMessage))
			{
				//user rejected to continue.
				return;
			}

			//We can simply delete an object, but this will delete only an one level object, i.e. if 
			//we remove a non-empty organizationalUnit, AdsiEdit returns error and supposes to delete
			//the object first manually.
			using (AdsObjectAdapter ads = OpenAdsObject(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN))
			{
				// Without recurse the server's delete procedure is used, so a container with
				// children fails and the error is reported rather than thrown.
				ADM_DELETEOBJECTFLAGS_ENUM flag = recurse
				                                  	? ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE
				                                  	: ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF;
				try
				{
					ads.DeleteObject(flag);
				}
				catch (COMException e)
				{
					ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"Remove"),
					                                          ErrorRecordBuilder.GetErrorCategory(e), null);
					Provider.WriteError(errorRecord);
				}
				// The execution log is written whether or not the delete failed, so the user also
				// sees the log of a rejected operation.
				WriteLastOperationExecutionLog(ads);
			}
		}

		/// <summary>
		/// Renames the current item.
		/// </summary>
		/// <param name="newName"></param>
		public override void Rename(string newName)
		{
			string path = Path.ToString(Provider.PathFormat);
			if (!this.Provider.ShouldProcess(path, "Rename"))
			{
				return;
			}

			// Naming context roots have no parent to move within, so they are refused before any
			// bind to a parent is attempted.
			if (IsCurrentObjectNamingContext())
			{
				throw new NotSupportedException(Strings.ErrorNamingContextCanNotBeRenamed);
			}

			DN dn = new DN(directoryObject.AdsPath.DN);
			// A rename is a MoveHere into the same parent with a new relative name, which is why
			// the parent is bound, not the object.
			using (AdsObjectAdapter parentAds = OpenAdsObject(directoryObject.AdsPath.Server, dn.Parent.ToString()))
			{
				AdsObjectAdapter newObject = null;
				try
				{
					//parameters mean: newName is the complete path to the moved object (here - to the old object),
					//new object name in the new place are optional. For details see AdsEditDoc.
					try
					{
						newObject = (AdsObjectAdapter)parentAds.MoveHere(directoryObject.AdsPath.ToString(), newName);
					}
					catch (COMException e)
					{
						ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"Rename"),
						                                          ErrorRecordBuilder.GetErrorCategory(e), null);
						Provider.WriteError(errorRecord);
					}
					WriteLastOperationExecutionLog(parentAds);

					// newObject stays null when MoveHere threw; the error has already been
					// written, so nothing is output.
					if (newObject != null)
					{
						// The returned object may still carry the old path, so it is re-bound
						// before its path is used to fetch and write the result.
						newObject.UpdateAdsPath();
						WriteAdsObject(new AdsPath(newObject.ADsPath));
					}
				}
				finally
				{
					if (newObject != null)
					{
						newObject.Dispose();
					}
				}
			}
		}

		public override void CreateChildItem(string name, string itemType, Hashtable properties)
		{
			DN childDN = new DN(directoryObject.AdsPath.DN);
			childDN.AddLeaf(name);
			ProviderPath providerPath = BuildProviderPath(directoryObject.AdsPath.Server, childDN.ToString());
			if (!Provider.ShouldProcess(providerPath.ToString(this.Provider.PathFormat), "New"))
			{
				return;
			}

			// The generic "directory" item type used by New-Item is mapped to an organizational
			// unit so that folder-style creation works.
			if(StringComparer.OrdinalIgnoreCase.Equals("directory", itemType))
			{
				itemType = "organizationalUnit";
			}

			//Just to be sure that we create the object in our provider scope.
			using (AdsObjectAdapter parentAds = OpenAdsObject(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN))
			{
				
				//using as Create can return null if bind failed.
				using (AdsObjectAdapter ds = (AdsObjectAdapter)parentAds.Create(itemType, name))
				{
					try
					{
						// Properties are gathered on a detached ADObject first and copied over in
						// one step, so the new object is bound once rather than once per property.
						if (properties != null)
						{
							ADEntityTypeDescriptor typeDescriptor = ADEntityTypeDescriptor.ADObjectTypeDescriptor;
							// Gather the properties in the ADEntity to save one bind operation.
							var adEntity = new ADObject(new AdsPath(ds.ADsPath));

							foreach (DictionaryEntry prop in properties)
							{
								//validate PropertyValue - probably it is of an illegal type
								string errorMessage = null;
								var propertyName = prop.Key as string;
								// A non-string key leaves propertyName null; a null value check
								// below may then overwrite the message, but either way the object
								// is not created.
								if (propertyName == null)
								{
									errorMessage = string.Format(CultureInfo.CurrentCulture,
																 Strings.ErrorArgHasKeyInvalidTypeTemplate, prop.Key.GetType().FullName);
								}

								var propertyValue = prop.Value;
								if (propertyValue == null)
								{
									errorMessage = string.Format(CultureInfo.CurrentCulture,
																 Strings.ErrorPropertyValueNullTemplate, propertyName);
								}

								if (errorMessage != null)
								{
									var e = new ArgumentException(errorMessage, /*NON-LOCALIZEABLE*/"properties");
									var errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"New"),
									                                  ErrorRecordBuilder.GetErrorCategory(e), null);
									Provider.WriteError(errorRecord);
									// Returning here exits before SetInfo, so nothing is written
									// to the directory when any single property is invalid.
									return;
								}

								// Values are converted through the generic object type descriptor,
								// so the target class's own schema is not consulted here.
								var value = typeDescriptor.GetPropertyDescriptor(propertyName)
									.ValueProcessor.ConvertFromArbitraryValue(propertyValue);
								adEntity.SetPropertyValue(propertyName, value);
							}

							ds.CopyModifications(adEntity);
						}
						ds.SetInfo();
						WriteLastOperationExecutionLog(ds);
					}
					catch (COMException e)
					{
						ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"New"),
						                                          ErrorRecordBuilder.GetErrorCategory(e), null);
						Provider.WriteError(errorRecord);

						// Logging is attempted even after a failed SetInfo so the server's reason
						// for refusing the create reaches the user.
						if (ds != null)
						{
							WriteLastOperationExecutionLog(ds);
						}
						return;
					}
					
					//bind the object again, this will reset its AdsPath
					ds.UpdateAdsPath();
					WriteAdsObject(new AdsPath(ds.ADsPath));
				}
			}
		}

		/// <summary>
		/// Moves the underlying item.
		/// </summary>
		/// <param name="destinationPath"></param>
		public override void Move(ProviderPath destinationPath)
		{
			ProviderPath currentPath = this.Path;
			if (!this.Provider.ShouldProcess(currentPath.ToString(this.Provider.PathFormat), "Move"))
			{
				return;
			}

			// A move is only allowed within the same root and the same service, to a destination
			// that names both a server and a container DN; anything else is an argument error.
			if (destinationPath.Root != currentPath.Root ||
				!StringComparer.OrdinalIgnoreCase.Equals(destinationPath.AdaxesService, currentPath.AdaxesService) ||
				String.IsNullOrEmpty(destinationPath.Server) || destinationPath.ObjectDN == null)
			{
				throw new ArgumentException(Strings.ErrorItemCanNotBeMovedDestination, /*NON-LOCALIZEABLE*/"destinationPath");
			}

			if (IsCurrentObjectNamingContext())
			{
				throw new NotSupportedException(Strings.ErrorNamingContextCanNotBeMoved);
			}

			using (AdsObjectAdapter destParent = OpenAdsObject(destinationPath.Server, destinationPath.ObjectDN.ToString()))
			{
				AdsObjectAdapter resultObject = null;
				try
				{
					try
					{
						//parameters mean: newName is the complete path to the moved object (here - to the old object),
						//new object name in the new place are optional. For details see AdsEditDoc.
						resultObject = (AdsObjectAdapter)destParent.MoveHere(directoryObject.AdsPath.ToString(), null);
					}
					catch (COMException e)
					{
						ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"Move"),
						                                          ErrorRecordBuilder.GetErrorCategory(e), null);
						Provider.WriteError(errorRecord);
					}
					WriteLastOperationExecutionLog(destParent);

					if (resultObject != null)
					{
						resultObject.UpdateAdsPath();
						WriteAdsObject(new AdsPath(resultObject.ADsPath));
					}
				}
				finally
				{
					if (resultObject != null)
					{
						resultObject.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Gets the property of this item.
		/// </summary>
		/// <param name="propertiesToFetch">The properties to fetch.</param>
		public override void GetProperty(Collection<string> propertiesToFetch)
		{
			if (propertiesToFetch == null)
			{
				throw new ArgumentNullException(/*NON-LOCALIZEABLE*/"propertiesToFetch");
			}

			// Only the requested properties are fetched, so output contains just those names even
			// when the object has more.
			var fetchedEntity = FetchADObject(directoryObject.AdsPath, propertiesToFetch);
			WriteADObjectProperties(fetchedEntity);
		}

		/// <summary>
		/// Sets the property on this item.
		/// </summary>
		/// <param name="propertyValue">
		/// The new property values. Please note that this hashtable is brought into the cmdlet as PSObject via the
		/// -Property parameter, so the actual key always belongs to the PSMemberInfoCollection, as
		/// these hashtable entries are interpreted one way or another by PowerShell
		/// </param>
		/// <param name="addPropertyValue">
		/// The properties in this hashtable will be added, existing values will be
		/// cleared.
		/// </param>
		/// <param name="removePropertyValue">
		/// The properties in this hashtable will be removed, existing values will be
		/// cleared.
		/// </param>
		/// <param name="replacePropertyValue">
		/// The properties in this hashtable will be updated/added only.
		/// </param>
		public override void SetProperty(PSObject propertyValue, Hashtable addPropertyValue, Hashtable removePropertyValue,
		                                 Hashtable replacePropertyValue)
		{
			if (!Provider.ShouldProcess(Path.ToString(this.Provider.PathFormat), "Set"))
			{
				return;
			}

			using (AdsObjectAdapter ads = OpenAdsObject(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN))
			{
				// Collects every property name touched by any of the four tables, so the refreshed
				// object shown afterwards holds exactly those.
				var properyToFetch = new List<string>();
				ADObject adObject = new ADObject(new AdsPath(ads.ADsPath));
				if (replacePropertyValue != null)
				{
					// Order matters: replace, then add, then remove, then the -Property values, so
					// a name present in several tables ends with the last applied modification.
					AddPropertiesToPropertyCache(adObject, replacePropertyValue, ADModificationControlCode.Update, properyToFetch,
					                             /*NON-LOCALIZEABLE*/"replacePropertyValue");
				}

				if (addPropertyValue != null)
				{
					AddPropertiesToPropertyCache(adObject, addPropertyValue, ADModificationControlCode.Add, properyToFetch,
					                             /*NON-LOCALIZEABLE*/"addPropertyValue");
				}

				if (removePropertyValue != null)
				{
					AddPropertiesToPropertyCache(adObject, removePropertyValue, ADModificationControlCode.Delete,
					                             properyToFetch, /*NON-LOCALIZEABLE*/"removePropertyValue");
				}

				if (propertyValue != null)
				{
					// The PSObject's note properties are flattened into a hashtable so they share
					// the same modification path as the other tables.
					Hashtable valueAsHashTable = new Hashtable();
					foreach (PSPropertyInfo property in propertyValue.Properties)
					{
						valueAsHashTable.Add(property.Name, property.Value);
					}
					AddPropertiesToPropertyCache(adObject, valueAsHashTable, ADModificationControlCode.Update, properyToFetch,
					                             /*NON-LOCALIZEABLE*/"Properties");
				}

				// Nothing reaches the directory until SetInfo; a failed SetInfo leaves the object
				// unchanged and skips the refresh.
				ads.CopyModifications(adObject);

				bool hasError = false;
				try
				{
					ads.SetInfo();
				}
				catch (COMException e)
				{
					hasError = true;
					ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"Set"),
					                                          ErrorRecordBuilder.GetErrorCategory(e), null);
					Provider.WriteError(errorRecord);
				}

				WriteLastOperationExecutionLog(ads);
				if (!hasError)
				{
					ads.UpdateAdsPath();
					// The item is re-fetched from the possibly updated path so it reflects
					// server-side results of the write.
					directoryObject = FetchADObject(new AdsPath(ads.ADsPath), properyToFetch);
					WriteADObjectProperties(directoryObject);
				}
			}
		}

		/// <summary>
		/// Clears the property of this item.
		/// </summary>
		/// <param name="propertiesToClear">
		/// A list of the names of properties whose values are to be cleared. Wildcard
		/// characters are supported.
		/// </param>
		public override void ClearProperty(Collection<string> propertiesToClear)
		{
			if (propertiesToClear == null)
			{
				throw new ArgumentNullException(/*NON-LOCALIZEABLE*/"propertiesToClear");
			}

			if (!Provider.ShouldProcess(Path.ToString(this.Provider.PathFormat), "Clear"))
			{
				return;
			}

			using (AdsObjectAdapter ads = OpenAdsObject(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN))
			{
				foreach (string propertyName in propertiesToClear)
				{
					// Putting null clears the attribute in the property cache; all clears are
					// committed together by the single SetInfo below.
					ads.Put(propertyName, null);
				}

				bool hasError = false;
				try
				{
					ads.SetInfo();
				}
				catch (COMException e)
				{
					hasError = true;
					ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"Clear"),
					                                          ErrorRecordBuilder.GetErrorCategory(e), null);
					Provider.WriteError(errorRecord);
				}
				WriteLastOperationExecutionLog(ads);
				if (!hasError)
				{
					ads.UpdateAdsPath();
					directoryObject = FetchADObject(new AdsPath(ads.ADsPath), propertiesToClear);
					WriteADObjectProperties(directoryObject);
				}
			}
		}

		/// <summary>
		/// Writes an object representing the security descriptor
		/// associated with this item.
		/// </summary>
		/// <param name="includeSections">
		/// Specifies to which section the call will apply.
		/// </param>
		public override void GetSecurityDescriptor(AccessControlSections includeSections)
		{
			using (AdsObjectAdapter ads = OpenAdsObject(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN))
			{
				FetchAndWriteSecurityDescriptor(includeSections, ads);
			}
		}

		/// <summary>
		/// Sets the security descriptor for the item specified by path.
		/// </summary>
		/// <param name="securityDescriptor">
		/// The new security descriptor for the item.
		/// </param>
		public override void SetSecurityDescriptor(ObjectSecurity securityDescriptor)
		{
			if (securityDescriptor == null)
			{
				throw new ArgumentNullException(/*NON-LOCALIZEABLE*/"securityDescriptor");
			}

			string path = Path.ToString(this.Provider.PathFormat);
			if (!Provider.ShouldProcess(path, "Set"))
			{
				return;
			}

			using (AdsObjectAdapter ads = OpenAdsObject(directoryObject.AdsPath.Server, directoryObject.AdsPath.DN))
			{
				ActiveDirectorySecurity adSecurity = securityDescriptor as ActiveDirectorySecurity;
				// Only directory security descriptors can be written; other ObjectSecurity types
				// are rejected before any write.
				if (!(securityDescriptor is ActiveDirectorySecurity))
				{
					throw new ArgumentException(Strings.ErrorSecurityDescriptorIncorrectType, /*NON-LOCALIZEABLE*/"securityDescriptor");
				}

				//object security does not has AccessControlSections parameter to do not fetch SACL
				//thus we cannot do something intelligent there.
				byte[] descr = adSecurity.GetSecurityDescriptorBinaryForm();

				// The whole binary descriptor is written, including any SACL it holds, because
				// ObjectSecurity offers no way to pick sections.
				ads.Put(/*NON-LOCALIZEABLE*/"ntSecurityDescriptor", descr);
				bool loadError = false;
				try
				{
					ads.SetInfo();
				}
				catch (COMException e)
				{
					loadError = true;
					ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"SetSecurityDescriptor"),
					                                          ErrorRecordBuilder.GetErrorCategory(e), path);
					Provider.WriteError(errorRecord);
				}
				WriteLastOperationExecutionLog(ads);
				if (!loadError)
				{
					try
					{
						// The written descriptor is read back in full so the user sees what the
						// server actually stored; a read failure is reported as a read error
						// without undoing the write.
						FetchAndWriteSecurityDescriptor(AccessControlSections.All, ads);
					}
					catch (COMException e)
					{
						ErrorRecord errorRecord = new ErrorRecord(e, BuildErrorId(/*NON-LOCALIZEABLE*/"SetSecurityDescriptor"),
						                                          ErrorCategory.ReadError, path);
						Provider.WriteError(errorRecord);
					}
				}
			}
		}

		#region Common functions

		private static string BuildErrorId(string operationName)
		{
			return /*NON-LOCALIZEABLE*/"DirectoryObjectProviderItem:" + operationName;
		}

		private ADObject FetchADObject(AdsPath adsPath, ICollection<string> propertiesToFetch)
		{
			var server = adsPath.Server;
			var path = adsPath.Path;

			var connection = CreateConnection(server);
			return (ADObject)connection.FetchDirectoryEntity(path, propertiesToFetch, ADEntityTypeDescriptor.ADObjectTypeDescriptor);
		}

		private bool IsCurrentObjectNamingContext()
		{
			// RootDSE on the object's own server lists the naming contexts hosted there.
			using (var rootDse = OpenAdsObject(directoryObject.AdsPath.Server, /*NON-LOCALIZEABLE*/"RootDSE"))
			{
				try
				{
					var namingContexts = (object[])rootDse.GetEx(/*NON-LOCALIZEABLE*/"namingContexts");
					foreach (var nc in namingContexts)
					{
						if (DN.AreEqual((string)nc, directoryObject.AdsPath.DN))
						{
							return true;
						}
					}
					return false;
				}
				catch (COMException)
				{
					// If RootDSE cannot be read, the object is treated as an ordinary one and the
					// later operation reports its own error.
					return false;
				}
			}
		}

		private void WriteAdsObject(AdsPath objectAdsPath)
		{
			//The only option to do this in a good way is to create a provider item representing the object.
			var itemProvider = new DirectoryObjectProviderItem(FetchADObject(objectAdsPath, null), AdaxesService, Provider, Credential);
			// Writing through a new item gives the output the same shape and path as items
			// produced by listing.
			itemProvider.WriteItemObject(true);
		}

		private void WriteLastOperationExecutionLog(AdsObjectAdapter adsObjectAdapter)
		{
			ExecutionLogWriter.WriteLastOperationExecutionLog(adsObjectAdapter, Provider);
		}

		private void WriteADObjectProperties(ADObject adObject)
		{
			System.Management.Automation.PSObject obj = new System.Management.Automation.PSObject();
			foreach (var fetchedProperty in adObject.Properties)
			{
				// Each fetched property becomes a note property named as in the directory, holding
				// its value as returned.
				var memberInfo = new PSNoteProperty(fetchedProperty.Name, fetchedProperty.Values.Value);
				obj.Properties.Add(memberInfo);
			}

			ProviderPath pp;
			if (AdaxesService == null)
			{
				pp = new ProviderPath(adObject.AdsPath.Server, adObject.AdsPath.DN);
			}
			else
			{
				pp = new ProviderPath(AdaxesService.DnsHostName, adObject.AdsPath.Server, adObject.AdsPath.DN);
			}
			Provider.WriteItemObject(obj, pp.ToString(this.Provider.PathFormat), true);
		}

		private static void AddPropertiesToPropertyCache(ADObject adObject,
		                                              Hashtable modifications,
		                                              ADModificationControlCode controlCode,
		                                              List<string> propertiesToFetch,
		                                              string argumentName)
		{
			try
			{
				// Errors from the modification table are rethrown under the caller's parameter
				// name so the user sees which table held the bad entry.
				adObject.AddModifications(modifications, controlCode);				
			}
			catch (ArgumentException e)
			{
				//we need to tune exception message and parameter name, as it can be misleading
				throw new ArgumentException(e.Message, /*NON-LOCALIZEABLE*/argumentName);
			}
			foreach (DictionaryEntry entry in modifications)
			{
				// Keys are cast to string here; a non-string key would throw, but AddModifications
				// has already run against it by then.
				propertiesToFetch.Add((string) entry.Key);
			}
		}

		private void FetchAndWriteSecurityDescriptor(AccessControlSections includeSections, AdsObjectAdapter adsObjectAdapter)
		{
			ADS_SECURITY_INFO_ENUM secInfo = ConvertToSecurityInfo(includeSections);
			// The security mask must be set before GetInfoEx so only the requested sections are
			// loaded; without SACL rights, asking for Audit would otherwise fail the read.
			adsObjectAdapter.SetOption(ADS_OPTION_ENUM.ADS_OPTION_SECURITY_MASK, secInfo);
			adsObjectAdapter.GetInfoEx(new object[] {/*NON-LOCALIZEABLE*/"ntSecurityDescriptor"}, 0);

			byte[] descr = null;
			const int E_ADS_PROPERTY_NOT_FOUND = unchecked ((int)0x8000500D);
			try
			{
				const ADSTYPEENUM binaryType = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
				IADsPropertyEntry entry = (IADsPropertyEntry)adsObjectAdapter.GetPropertyItem(/*NON-LOCALIZEABLE*/ "ntSecurityDescriptor", binaryType);
				object[] values = (object[])entry.Values;
				// An empty value list leaves descr null, which is reported below the same way as a
				// missing property.
				if (values.Length > 0)
				{
					IADsPropertyValue2 propertyValue = (IADsPropertyValue2)values[0];
					ADSTYPEENUM adsType = ADSTYPEENUM.ADSTYPE_OCTET_STRING;
					descr = (byte[])propertyValue.GetObjectProperty(ref adsType);
				}
			}
			catch (COMException e)
			{
				//The following exception can be thrown.
				//HINT: RENAME HR(0x8000500D)-ADS Property not found condition detected. occurs when setSecurityDescriptor() is called. 
				//See AdsiObject.GetSecurityDescriptor for more details.
				if (e.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
				{
					throw;
				}
			}
			string path = Path.ToString(Provider.PathFormat);

			if (descr == null)
			{
				throw new DirectoryComException(Strings.ErrorSecurityDescriptorWasNotLoaded, E_ADS_PROPERTY_NOT_FOUND);
			}

			ActiveDirectorySecurity adSecurity = new ActiveDirectorySecurity();
			adSecurity.SetSecurityDescriptorBinaryForm(descr, includeSections);
			Provider.WriteSecurityDescriptorObject(adSecurity, path);
		}

		private static ADS_SECURITY_INFO_ENUM ConvertToSecurityInfo(AccessControlSections includeSections)
		{
			// Starts with no sections; each requested section adds its flag, so an empty request
			// gives an empty mask. For example, Owner plus Access yields OWNER | DACL.
			ADS_SECURITY_INFO_ENUM secInfo = 0;

			if ((includeSections & AccessControlSections.Owner) == AccessControlSections.Owner)
			{
				secInfo |= ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER;
			}

			if ((includeSections & AccessControlSections.Group) == AccessControlSections.Group)
			{
				secInfo |= ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP;
			}

			if ((includeSections & AccessControlSections.Access) == AccessControlSections.Access)
			{
				secInfo |= ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_DACL;
			}

			if ((includeSections & AccessControlSections.Audit) == AccessControlSections.Audit)
			{
				secInfo |= ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_SACL;
			}
			return secInfo;
		}

		private ProviderPath BuildProviderPath(string server, string objectDN)
		{
			//THE ONLY WAY WE CAN GET HERE IS EIR DIRECT ROOT, NOTHING ELSE, hopefully
			if (AdaxesService == null)
			{
				return new ProviderPath(server, objectDN);
			}

			return new ProviderPath(AdaxesService.DnsHostName, server, objectDN);
		}

		#endregion //Common functions
	}
}
