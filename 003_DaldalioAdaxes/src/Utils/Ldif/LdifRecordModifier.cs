using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.Ldif
{
	/// <summary>
	/// The base abstract class for types intended to modify <see cref="LdifRecord"/> instances.
	/// </summary>
	public abstract class LdifRecordModifier
	{
		/// <summary>
		/// Created lazily; null means the modifier added nothing, which lets GetAdditionalRecords
		/// return null.
		/// </summary>
		private List<LdifRecord> additionalRecords;

		/// <summary>
		/// When overridden in a derived class, modifies the existing <see cref="LdifRecord"/> instance or creates a new instance.
		/// </summary>
		/// <param name="ldifRecord">An <see cref="LdifRecord"/> instance to modify.</param>
		/// <param name="context">Ldif modifier context.</param>
		/// <returns>
		/// <see langword="true"/> if the modifier has to change the <paramref name="ldifRecord"/> instance;
		/// otherwise <see langword="false"/>.
		/// </returns>
		public abstract bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context);

		/// <summary>
		/// Gets an array of <see cref="LdifRecord"/> instances to add to the result ldif content after all
		/// input <see cref="LdifRecord"/> instances are processed and crafted by modifiers, or returns null.
		/// </summary>
		/// <returns>
		/// An array of <see cref="LdifRecord"/> instances to add to the result ldif content
		/// after all input <see cref="LdifRecord"/> instances are processed and crafted,
		/// or null if the modifier is not supposed to add new records.
		/// </returns>
		public LdifRecord[] GetAdditionalRecords()
		{
			if (this.additionalRecords == null)
			{
				return null;
			}

			// Returns a copy, so the caller's changes to the array do not reach the stored list.
			return this.additionalRecords.ToArray();
		}

		/// <summary>
		/// Gets a <see cref="DirectoryAttribute"/> instance from the specified <paramref name="attributes"/> collection
		/// that has the Name property equal to the specified <paramref name="attributeName"/> (case-insensitively).
		/// </summary>
		/// <param name="attributes">A collection of <see cref="DirectoryAttribute"/> instances.</param>
		/// <param name="attributeName">A name of the attribute to find.</param>
		/// <returns>
		/// The <see cref="DirectoryAttribute"/> instance that has the Name property equal to the specified
		/// <paramref name="attributeName"/> (case-insensitively); or null if nothing found.
		/// </returns>
		/// <remarks>
		/// Use this method to get attributes of a specific <see cref="LdifContent"/> instance that has
		/// <see cref="LdifContent.ContentType"/> property equal to <see cref="LdifContentType.Attribute"/>, <see cref="LdifContentType.ModDN"/>
		/// or <see cref="LdifContentType.Modification"/> and use the <see cref="GetAttributeValue"/> to get a value of the attribute.
		/// </remarks>
		protected static DirectoryAttribute GetAttribute(IList<DirectoryAttribute> attributes, string attributeName)
		{
			foreach (var attrDef in attributes)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(attrDef.Name, attributeName))
				{
					return attrDef;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets first value for an attribute with the specified <paramref name="attributeName"/> at the
		/// <paramref name="attributes"/> list.
		/// </summary>
		/// <param name="attributes">A list of attributes.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="valueType">The type of a value to retreive.</param>
		/// <returns>The attribute value.</returns>
		protected static object GetAttributeValue(IList<DirectoryAttribute> attributes, string attributeName,
			Type valueType)
		{
			var attribute = GetAttribute(attributes, attributeName);
			if (attribute == null)
			{
				return null;
			}

			// Returns null both when the attribute is missing and when it has no values, so
			// callers cannot tell these cases apart.
			var values = attribute.GetValues(valueType);
			if (values.Length == 0)
			{
				return null;
			}

			return values[0];
		}

		/// <summary>
		/// Adds an additional <see cref="LdifRecord"/> instance to the result of the applier.
		/// </summary>
		/// <param name="additionalRecord">An <see cref="LdifRecord"/> instance to add.</param>
		protected void AddAdditionalRecord(LdifRecord additionalRecord)
		{
			if (this.additionalRecords == null)
			{
				this.additionalRecords = new List<LdifRecord>();
			}

			// The records are written once all input records have been written, in the order the
			// modifiers are given and then the order they were added.
			this.additionalRecords.Add(additionalRecord);
		}
	}
}
