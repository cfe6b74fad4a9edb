using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Defines the schema item node that represents the directory schema item definition.
	/// </summary>
	[Serializable]
	public abstract class DirectorySchemaItem
	{
		/// <summary>
		/// Builds this instance from the specified builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="context">The <see cref="BuildSchemaContext"/> that determines the context in which the item is building.</param>
		protected DirectorySchemaItem(DirectorySchemaItemBuilder builder, BuildSchemaContext context)
		{
			// The context turns the builder's forest list into the array that IsApplicableFor
			// searches.
			ExceptionHelper.ThrowIfNull(builder, "builder");
			ExceptionHelper.ThrowIfNull(context, "context");

			this.oid = builder.Oid;
			this.name = builder.Name;
			// IsApplicableFor binary-searches this array with ordinal case-insensitive comparison,
			// so it must be sorted in that order.
			this.forests = context.ConvertForestsToArray(builder.Forests);
			// Must run after forests is assigned, because CalculateDirectoryType reads it through
			// IsApplicableFor.
			this.directoryType = CalculateDirectoryType();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItem"/> class.
		/// </summary>
		/// <param name="oid">The OID.</param>
		/// <param name="name">The name.</param>
		/// <param name="forests">The name of the forests that are applicable to this directory schema item.</param>
		protected DirectorySchemaItem(string oid, string name, string[] forests)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(oid, "oid");
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.oid = oid;
			this.name = name;
			// A null list becomes empty so the binary search never gets null. The item then
			// applies to no forest and DirectoryType is None. A non-null array is used as given,
			// so it must already be sorted ordinal case-insensitively.
			this.forests = forests ?? Array.Empty<string>();
			this.directoryType = CalculateDirectoryType();
		}

		/// <summary>
		/// Returns a string that represents this item schema item.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", name, oid);
		}


		/// <summary>
		/// Gets the directory schema item OID.
		/// </summary>
		public string Oid
		{
			get { return oid; }
		}

		/// <summary>
		/// Gets the directory schema item name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the name of the forests that are applicable to this directory schema item.
		/// </summary>
		public IReadOnlyList<string> Forests
		{
			get { return forests; }
		}

		/// <summary>
		/// Gets the directory type of the current item.
		/// </summary>
		public DirectoryTypes DirectoryType
		{
			get { return directoryType; }
		}


		/// <summary>
		/// Determines whether this item is applicable for the specified forest.
		/// </summary>
		public bool IsApplicableFor(string forestName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(forestName, "forestName");

			return Array.BinarySearch(forests, forestName, StringComparer.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Determines whether the specified references collection contains an item with the specified item.
		/// </summary>
		/// <param name="references">The references list.</param>
		/// <param name="itemName">The item name to search.</param>
		/// <param name="forestName">The name of the forest to search (only matching references will be considered).
		/// Pass <see langword="null"/> to search without constraining a forest name.</param>
		protected static bool IsInReferences(DirectorySchemaItemRef[] references, string itemName, string forestName)
		{
			if (references == null)
			{
				throw new ArgumentNullException("references");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			var value = FindReference(references, itemName);

			if (value != null)
			{
				// A null forestName skips the forest check. A reference with no forests applies to
				// every forest.
				if (forestName == null || value.Value.IsApplicableFor(forestName))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Finds an element in the specified references that matches the specified item name.
		/// </summary>
		protected static DirectorySchemaItemRef? FindReference(DirectorySchemaItemRef[] references, string itemName)
		{
			if (references == null)
			{
				throw new ArgumentNullException("references");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			var refToSearch = new DirectorySchemaItemRef(itemName);
			// references must be sorted by item name, ordinal case-insensitive, as
			// DirectorySchemaItemRefsBuilder.Build returns them. NoForests compares names only, so
			// this probe without forests can still match.
			int index = Array.BinarySearch(references, refToSearch, DirectorySchemaItemRefComparer.NoForests);

			if (index < 0)
			{
				return null;
			}

			return references[index];
		}


		/// <summary>
		/// Sets one flag for each literal forest name found. For example, forests {"AzureAD",
		/// "OnPremiseAD"} give OnPremise | AzureAD, and neither gives None.
		/// </summary>
		private DirectoryTypes CalculateDirectoryType()
		{
			var result = DirectoryTypes.None;

			if (IsApplicableFor("OnPremiseAD"))
			{
				result |= DirectoryTypes.OnPremise;
			}

			if (IsApplicableFor("AzureAD"))
			{
				result |= DirectoryTypes.AzureAD;
			}

			return result;
		}


		private readonly string oid;

		private readonly string name;

		private readonly string[] forests;

		private readonly DirectoryTypes directoryType;
	}
}
