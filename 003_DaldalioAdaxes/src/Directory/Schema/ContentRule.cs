/*
 * Holds a schema content rule as three arrays of references: auxiliary classes, required
 * attributes and optional attributes. Each array is built once from the matching
 * ContentRuleBuilder reference builder through a BuildSchemaContext. IsInAttributes reports
 * whether an attribute name appears in the required and/or optional lists, optionally for one
 * forest.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	[Serializable]
	public  class ContentRule: DirectorySchemaItem, IAttributeContainer
	{
		private DirectorySchemaItemRef[] auxiliaryClasses;
		private DirectorySchemaItemRef[] requiredAttributes;
		private DirectorySchemaItemRef[] optionalAttributes;

		public ContentRule(ContentRuleBuilder builder, BuildSchemaContext context)
			: base(builder, context)
		{
			ExceptionHelper.ThrowIfNull(builder, nameof(builder));
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			auxiliaryClasses = builder.AuxiliaryClasses.Build(context);
			requiredAttributes = builder.RequiredAttributes.Build(context);
			optionalAttributes = builder.OptionalAttributes.Build(context);
		}
		
		public IReadOnlyList<DirectorySchemaItemRef> RequiredAttributes => requiredAttributes;

		public IReadOnlyList<DirectorySchemaItemRef> OptionalAttributes => optionalAttributes;

		/// <summary>
		/// Searches required references before optional ones and returns on the first hit. The
		/// AttributeRelationTypes flags choose which lists are searched, so a value with neither
		/// flag returns false. A null or empty name throws.
		/// </summary>
		public bool IsInAttributes(string attributeName, AttributeRelationTypes relations = AttributeRelationTypes.All, string forestName = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));

			if ((relations & AttributeRelationTypes.Required) != 0)
				if (IsInReferences(requiredAttributes, attributeName, forestName))
					return true;

			if ((relations & AttributeRelationTypes.Optional) != 0)
				if (IsInReferences(optionalAttributes, attributeName, forestName))
					return true;

			return false;
		}

		public IReadOnlyList<DirectorySchemaItemRef> AuxiliaryClasses => auxiliaryClasses;
	}
}
