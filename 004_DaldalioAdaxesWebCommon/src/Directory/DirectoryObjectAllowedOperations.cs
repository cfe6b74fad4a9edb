/*
 * Describes what may be done to one directory object: four boolean flags plus arrays of object
 * types to create or restore, properties to modify, extended-right GUIDs and Exchange operations.
 * Equals and GetHashCode compare the flags and four of the arrays by value and element order.
 * ApplyConfigurationRestrictions mutates the create and restore lists in place by filtering them
 * through a restrictor. Because that call changes the fields Equals reads, an instance should not
 * be mutated while it is a key in a hash set or dictionary.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;
using System.Linq;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryObjectAllowedOperations
	{
		private bool canBeMoved;
		private bool canBeRenamed;
		private bool canBeDeletedAsLeaf;
		private bool canBeDeletedAsSubtree;
		private string[] objectTypesAllowedToCreate;
		private string[] propertiesAllowedToModify;
		private Guid[] grantedExtendedRights;
		private ADM_EXCHANGEOPS_ENUM[] exchangeAllowedOperations;
		private string[] objectTypesAllowedToRestore;

		#region

		/// <summary>
		/// Compares the four flags first, then each of four arrays in turn, returning false at the
		/// first difference.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as DirectoryObjectAllowedOperations;
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (this.canBeMoved != other.canBeMoved)
			{
				return false;
			}
			if (this.canBeRenamed != other.canBeRenamed)
			{
				return false;
			}
			if (this.canBeDeletedAsLeaf != other.canBeDeletedAsLeaf)
			{
				return false;
			}
			if (this.canBeDeletedAsSubtree != other.canBeDeletedAsSubtree)
			{
				return false;
			}

			// SequenceEqual is order-sensitive, so ["user","group"] and ["group","user"] are
			// unequal. The check below makes null unequal to any array, including an empty one.
			if (this.objectTypesAllowedToCreate != null && other.objectTypesAllowedToCreate != null
				&& !this.objectTypesAllowedToCreate.SequenceEqual(other.objectTypesAllowedToCreate))
			{
				return false;
			}
			// This check catches the case where exactly one side is null, which the SequenceEqual
			// guard above skips over.
			if ((this.objectTypesAllowedToCreate == null && other.objectTypesAllowedToCreate != null)
				|| (this.objectTypesAllowedToCreate != null && other.objectTypesAllowedToCreate == null))
			{
				return false;
			}

			if (this.propertiesAllowedToModify != null && other.propertiesAllowedToModify != null
				&& !this.propertiesAllowedToModify.SequenceEqual(other.propertiesAllowedToModify))
			{
				return false;
			}
			if ((this.propertiesAllowedToModify == null && other.propertiesAllowedToModify != null)
				|| (this.propertiesAllowedToModify != null && other.propertiesAllowedToModify == null))
			{
				return false;
			}

			if (this.grantedExtendedRights != null && other.grantedExtendedRights != null
				&& !this.grantedExtendedRights.SequenceEqual(other.grantedExtendedRights))
			{
				return false;
			}
			if ((this.grantedExtendedRights == null && other.grantedExtendedRights != null)
				|| (this.grantedExtendedRights != null && other.grantedExtendedRights == null))
			{
				return false;
			}

			if (this.objectTypesAllowedToRestore != null && other.objectTypesAllowedToRestore != null
				&& !this.objectTypesAllowedToRestore.SequenceEqual(other.objectTypesAllowedToRestore))
			{
				return false;
			}
			if ((this.objectTypesAllowedToRestore == null && other.objectTypesAllowedToRestore != null)
				|| (this.objectTypesAllowedToRestore != null && other.objectTypesAllowedToRestore == null))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Starts from a fixed seed, XORs 397 into it for each true flag, then folds in each
		/// non-null array element as hash * 397 XOR elementHash. Null arrays and null elements add
		/// nothing, so equal instances still produce equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = -29418095;
				hashCode ^= this.canBeMoved ? 397 : 0;
				hashCode ^= this.canBeRenamed ? 397 : 0;
				hashCode ^= this.canBeDeletedAsLeaf ? 397 : 0;
				hashCode ^= this.canBeDeletedAsSubtree ? 397 : 0;
				if (this.objectTypesAllowedToCreate != null)
				{
					foreach (var objectType in this.objectTypesAllowedToCreate)
					{
						if (objectType != null)
						{
							// Ordinal string hashing matches the ordinal comparison SequenceEqual
							// uses for strings, which keeps the hash consistent with Equals.
							hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(objectType);
						}
					}
				}
				if (this.propertiesAllowedToModify != null)
				{
					foreach (var propertyAllowedToModify in this.propertiesAllowedToModify)
					{
						if (propertyAllowedToModify != null)
						{
							hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(propertyAllowedToModify);
						}
					}
				}
				if (this.grantedExtendedRights != null)
				{
					foreach (var grantedExtendedRight in this.grantedExtendedRights)
					{
						hashCode = (hashCode * 397) ^ grantedExtendedRight.GetHashCode();
					}
				}
				if (this.objectTypesAllowedToRestore != null)
				{
					foreach (var objectType in this.objectTypesAllowedToRestore)
					{
						if (objectType != null)
						{
							hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(objectType);
						}
					}
				}

				return hashCode;
			}
		}

		#endregion

		public bool CanBeMoved
		{
			get { return this.canBeMoved; }
			set { this.canBeMoved = value; }
		}

		public bool CanBeRenamed
		{
			get { return this.canBeRenamed; }
			set { this.canBeRenamed = value; }
		}

		public bool CanBeDeletedAsLeaf
		{
			get { return this.canBeDeletedAsLeaf; }
			set { this.canBeDeletedAsLeaf = value; }
		}

		public bool CanBeDeletedAsSubtree
		{
			get { return this.canBeDeletedAsSubtree; }
			set { this.canBeDeletedAsSubtree = value; }
		}

		public string[] ObjectTypesAllowedToCreate
		{
			get { return this.objectTypesAllowedToCreate; }
			set { this.objectTypesAllowedToCreate = value; }
		}

		public string[] PropertiesAllowedToModify
		{
			get { return this.propertiesAllowedToModify; }
			set { this.propertiesAllowedToModify = value; }
		}

		public Guid[] GrantedExtendedRights
		{
			get { return this.grantedExtendedRights; }
			set { this.grantedExtendedRights = value; }
		}

		public ADM_EXCHANGEOPS_ENUM[] ExchangeAllowedOperations
		{
			get { return this.exchangeAllowedOperations; }
			set { this.exchangeAllowedOperations = value; }
		}

		public string[] ObjectTypesAllowedToRestore
		{
			get { return this.objectTypesAllowedToRestore; }
			set { this.objectTypesAllowedToRestore = value; }
		}

		/// <summary>
		/// Narrows the create and restore lists to the object types the restrictor reports as
		/// readable. A list that is null stays null, and every other field is left untouched.
		/// </summary>
		public void ApplyConfigurationRestrictions(IConfigurationRestrictor configurationRestrictor)
		{
			if (this.objectTypesAllowedToCreate != null)
			{
				// Builds a new list and keeps the original order. For example, ["user","contact"]
				// with only "user" readable becomes ["user"].
				var allowedObjectTypesAllowedToCreateAfterRestrictions = new System.Collections.Generic.List<string>();
				foreach (var objectType in this.objectTypesAllowedToCreate)
				{
					if (configurationRestrictor.IsObjectTypeReadable(objectType))
					{
						allowedObjectTypesAllowedToCreateAfterRestrictions.Add(objectType);
					}
				}
				// If no type passes the filter, the result is an empty array, not null. Equals
				// treats an empty array differently from null.
				this.objectTypesAllowedToCreate = allowedObjectTypesAllowedToCreateAfterRestrictions.ToArray();
			}

			// Uses the same readability filter as the create list, applied to the restorable
			// types.
			if (this.objectTypesAllowedToRestore != null)
			{
				var objectTypesAllowedToRestoreAfterRestrictions =
					new System.Collections.Generic.List<string>();
				foreach (var objectType in this.objectTypesAllowedToRestore)
				{
					if (configurationRestrictor.IsObjectTypeReadable(objectType))
					{
						objectTypesAllowedToRestoreAfterRestrictions.Add(objectType);
					}
				}
				this.objectTypesAllowedToRestore = objectTypesAllowedToRestoreAfterRestrictions.ToArray();
			}
		}
	}
}
