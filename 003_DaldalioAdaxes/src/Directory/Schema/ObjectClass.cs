/*
 * Represents one schema object class as a read-only snapshot built from an ObjectClassBuilder: its
 * kind, display name, option bits, and arrays of references to superiors, attributes, possible
 * superiors and inferiors, auxiliary classes and the RDN attribute. Name lookups run over these
 * reference arrays, either by binary search with a name-only probe or through helpers of the base
 * class, and can take a forest name to accept only references applicable there.
 * DirectorySchemaQueries relies on these lookups to answer attribute and hierarchy questions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	[Serializable]
	public class ObjectClass : DirectorySchemaItem, IAttributeContainer
	{
		public ObjectClass(ObjectClassBuilder builder, BuildSchemaContext context) : base(builder, context)
		{
			ExceptionHelper.ThrowIfNull(builder, nameof(builder));
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			this.guid = builder.Guid;
			this.displayName = builder.GetDisplayNameSafe();
			this.kind = builder.Kind;
			// Every reference list is built against the same context, and the lookups below work
			// only on these stored arrays.
			this.superiors = builder.Superiors.Build(context);
			this.requiredAttributes = builder.RequiredAttributes.Build(context);
			this.optionalAttributes = builder.OptionalAttributes.Build(context);
			this.possibleSuperiors = builder.PossibleSuperiors.Build(context);
			this.possibleInferiors = builder.PossibleInferiors.Build(context);
			this.auxiliaryClasses = builder.AuxiliaryClasses.Build(context);
			this.rdnAttribute = builder.RdnAttribute;
			this.options = builder.Options;
		}

		public IReadOnlyList<DirectorySchemaItemRef> RequiredAttributes
		{
			get
			{
				return requiredAttributes;
			}
		}

		public IReadOnlyList<DirectorySchemaItemRef> OptionalAttributes
		{
			get
			{
				return optionalAttributes;
			}
		}

		/// <summary>
		/// Checks required before optional and stops at the first hit; with relations set to None
		/// it always returns false. The defaults search both lists.
		/// </summary>
		public bool IsInAttributes(
			string attributeName,
			AttributeRelationTypes relations = AttributeRelationTypes.All,
			string forestName = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));
			// check required attributes
			if ((relations & AttributeRelationTypes.Required) != 0 &&
				IsInReferences(requiredAttributes, attributeName, forestName))
			{
				return true;
			}
			// check optional attributes
			if ((relations & AttributeRelationTypes.Optional) != 0 &&
				IsInReferences(optionalAttributes, attributeName, forestName))
			{
				return true;
			}
			return false;
		}


		#region Simple properties.

		public Guid Guid
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return guid;
			}
		}

		public string DisplayName
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return displayName;
			}
		}

		public ObjectClassKind Kind
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return kind;
			}
		}

		public IReadOnlyList<DirectorySchemaItemRef> Superiors
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return superiors;
			}
		}

		public IReadOnlyList<DirectorySchemaItemRef> PossibleSuperiors
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return possibleSuperiors;
			}
		}

		public IReadOnlyList<DirectorySchemaItemRef> PossibleInferiors
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return possibleInferiors;
			}
		}

		public IReadOnlyList<DirectorySchemaItemRef> AuxiliaryClasses
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return auxiliaryClasses;
			}
		}

		public DirectorySchemaItemRef RdnAttribute
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return rdnAttribute;
			}
		}

		/// <summary>
		/// Each flag property tests one bit of the options value through GetOptionValue, so several
		/// flags can be true at once.
		/// </summary>
		public bool IsDefunct
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return GetOptionValue(ObjectClassOptions.IsDefunct);
			}
		}

		public bool IsSystemOnly
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return GetOptionValue(ObjectClassOptions.IsSystemOnly);
			}
		}

		public bool IsArtificial
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return GetOptionValue(ObjectClassOptions.IsArtificial);
			}
		}

		public bool IsNonCreatable
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return GetOptionValue(ObjectClassOptions.IsNonCreatable);
			}
		}

		public ObjectClassOptions Options
		{
			get
			{
				return this.options;
			}
		}

		#endregion


		/// <summary>
		/// The probe reference carries only a name, so it is compared with the NoForests comparer;
		/// the search is correct only if the superiors array is sorted the same way. A match is
		/// then kept only if it applies to the forest, and only a null forest skips that test, not
		/// an empty string. Only this class's own superiors list is searched.
		/// </summary>
		public bool IsInSuperiors(string objectClassName, string forestName = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
			DirectorySchemaItemRef objectClassRef = new DirectorySchemaItemRef(objectClassName);

			int index = Array.BinarySearch(superiors, objectClassRef, DirectorySchemaItemRefComparer.NoForests);
			return index >= 0 &&
				(forestName == null || superiors[index].IsApplicableFor(forestName));
		}

		/// <summary>
		/// Same search and forest rule as IsInSuperiors, applied to the possible-superiors list.
		/// </summary>
		public bool IsInPossibleSuperiors(string objectClassName, string forestName = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
			DirectorySchemaItemRef objectClassRef = new DirectorySchemaItemRef(objectClassName);

			int index = Array.BinarySearch(
				possibleSuperiors, objectClassRef, DirectorySchemaItemRefComparer.NoForests);
			return index >= 0 &&
				(forestName == null || possibleSuperiors[index].IsApplicableFor(forestName));
		}

		/// <summary>
		/// Returns DirectorySchemaItemRef which specified attribute. Returns
		/// null if attribute is not found.
		/// </summary>
		/// <param name="attrName">Attribute primary name to find.</param>
		public DirectorySchemaItemRef? FindInRequiredAttributes(string attrName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attrName, nameof(attrName));
			// Searches only this class's own required list, not those of its superiors or content
			// rule.
			return DirectorySchemaItem.FindReference(requiredAttributes, attrName);
		}

		/// <summary>
		/// Returns DirectorySchemaItemRef which specified attribute. Returns
		/// null if attribute is not found.
		/// </summary>
		/// <param name="attrName">Attribute primary name to find.</param>
		public DirectorySchemaItemRef? FindInOptionalAttributes(string attrName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attrName, nameof(attrName));
			return DirectorySchemaItem.FindReference(optionalAttributes, attrName);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool GetOptionValue(ObjectClassOptions option)
		{
			// True when any bit of the given option value is set in the stored options.
			return (options & option) != 0;
		}

		#region Private fields.

		// required for serialization
		private readonly Guid guid;
		private readonly string displayName;
		private readonly ObjectClassKind kind;
		private readonly DirectorySchemaItemRef[] superiors;
		private readonly DirectorySchemaItemRef[] requiredAttributes;
		private readonly DirectorySchemaItemRef[] optionalAttributes;
		private readonly DirectorySchemaItemRef[] possibleSuperiors;
		private readonly DirectorySchemaItemRef[] possibleInferiors;
		private readonly DirectorySchemaItemRef[] auxiliaryClasses;
		private readonly DirectorySchemaItemRef rdnAttribute;
		private readonly ObjectClassOptions options;

		#endregion


	}
}
