using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Defines a builder that is used to build the directory schema item.
	/// </summary>
	public abstract class DirectorySchemaItemBuilder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemBuilder"/> class.
		/// </summary>
		protected DirectorySchemaItemBuilder(string name, string oid)
		{
			// Takes name before oid, the reverse of the DirectorySchemaItem constructor.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(oid, "oid");

			this.name = name;
			this.oid = oid;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemBuilder"/> class.
		/// </summary>
		/// <param name="schemaItem">The schema item that is used to initialize the builder.</param>
		/// <param name="additionalForestNames">The additional forest names.</param>
		protected DirectorySchemaItemBuilder(
			DirectorySchemaItem schemaItem,
			string[] additionalForestNames)
		{
			ExceptionHelper.ThrowIfNull(schemaItem, "schemaItem");

			this.oid = schemaItem.Oid;
			this.name = schemaItem.Name;

			// forests stays null when there is nothing to copy or add.
			if (schemaItem.Forests != null || (additionalForestNames != null && additionalForestNames.Length > 0))
			{
				forests = new List<string>();

				if (schemaItem.Forests != null)
				{
					forests.AddRange(schemaItem.Forests);
				}

				if (additionalForestNames != null && additionalForestNames.Length > 0)
				{
					DirectorySchemaUtils.AddForestTo(forests, additionalForestNames);
				}
			}
		}


		/// <summary>
		/// Gets the directory schema item name.
		/// </summary>
		public string Name
		{
			get { return name; }

			protected set
			{
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
				this.name = value;
			}
		}

		/// <summary>
		/// Gets the directory schema item OID.
		/// </summary>
		public string Oid
		{
			get { return oid; }
		}

		/// <summary>
		/// Gets the name of the forests that are applicable to this directory schema item.
		/// </summary>
		public string[] Forests
		{
			// Returns a copy, so callers cannot change the builder's list. It is null when no
			// forest was ever set.
			get { return forests?.ToArray(); }
		}


		/// <summary>
		/// Adds the forests to the item's forest list.
		/// </summary>
		protected void AddForestsCore(params string[] forestsToAdd)
		{
			ExceptionHelper.ThrowIfNull(forestsToAdd, "forestsToAdd");

			if (forestsToAdd.Length > 0)
			{
				// Created on first use, so an empty forestsToAdd leaves the list null.
				if (forests == null)
				{
					forests = new List<string>();
				}

				DirectorySchemaUtils.AddForestTo(forests, forestsToAdd);
			}
		}

		/// <summary>
		/// Removes the forests from the item's forest list.
		/// </summary>
		protected void RemoveForestsCore(params string[] forestsToRemove)
		{
			ExceptionHelper.ThrowIfNull(forestsToRemove, "forestsToRemove");

			if (forests != null)
			{
				DirectorySchemaUtils.RemoveForestFrom(forests, forestsToRemove);
			}
		}


		/// <summary>
		/// Converts the name of the schema item to its display name by removing "adm-" prefix from the <paramref name="name"/> and capitalizing the first character.
		/// </summary>
		public static string ConvertNameToDisplayName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}

			string nameWithoutPrefix;

			// The length check keeps a bare "adm-" intact, so "adm-" gives "Adm-". Stripping it
			// would leave an empty string, and index 0 would throw. "adm-userName" gives
			// "UserName".
			if (name.StartsWith("adm-", StringComparison.OrdinalIgnoreCase) && name.Length > "adm-".Length)
			{
				nameWithoutPrefix = name.Substring("adm-".Length);
			}
			else
			{
				nameWithoutPrefix = name;
			}

			if (char.IsUpper(nameWithoutPrefix[0]))
			{
				return nameWithoutPrefix;
			}

			char[] chars = nameWithoutPrefix.ToCharArray();
			// Uses the current culture, so the result may differ between cultures.
			chars[0] = char.ToUpper(chars[0], CultureInfo.CurrentCulture);

			return new string(chars);
		}


		private string name;

		private string oid;

		private List<string> forests;
	}
}
