/*
 * Gathers a content rule's auxiliary classes, required attributes and optional attributes in three
 * reference builders. These start empty for a new rule or are filled from an existing ContentRule,
 * and Build turns them into a ContentRule. MergeWith adds another rule's references and forests
 * into the same builders, so several rules can be combined before one Build.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	public class ContentRuleBuilder: DirectorySchemaItemBuilder
	{
		private readonly DirectorySchemaItemRefsBuilder auxiliaryClasses;
		private readonly DirectorySchemaItemRefsBuilder requiredAttributes;
		private readonly DirectorySchemaItemRefsBuilder optionalAttributes;

		/// <summary>
		/// attributeMappings is passed only to the two attribute lists; the auxiliary class
		/// references get null instead. additionalForestNames goes to the base item and to all
		/// three lists.
		/// </summary>
		public ContentRuleBuilder(ContentRule contentRule, IDictionary<string, string> attributeMappings = null, string[] additionalForestNames = null) 
			: base(contentRule, additionalForestNames)
		{
			ExceptionHelper.ThrowIfNull(contentRule, nameof(contentRule));

			this.auxiliaryClasses = new DirectorySchemaItemRefsBuilder(contentRule.AuxiliaryClasses, null, additionalForestNames);
			this.requiredAttributes = new DirectorySchemaItemRefsBuilder(contentRule.RequiredAttributes, attributeMappings, additionalForestNames);
			this.optionalAttributes = new DirectorySchemaItemRefsBuilder(contentRule.OptionalAttributes, attributeMappings, additionalForestNames);
		}

		public ContentRuleBuilder(string name, string oid)
			: base(name, oid)
		{
			this.auxiliaryClasses = new DirectorySchemaItemRefsBuilder();
			this.requiredAttributes = new DirectorySchemaItemRefsBuilder();
			this.optionalAttributes = new DirectorySchemaItemRefsBuilder();
		}
		
		public DirectorySchemaItemRefsBuilder AuxiliaryClasses => auxiliaryClasses;

		public DirectorySchemaItemRefsBuilder RequiredAttributes => requiredAttributes;

		public DirectorySchemaItemRefsBuilder OptionalAttributes => optionalAttributes;

		public ContentRuleBuilder AddForests(params string[] forestsToAdd)
		{
			AddForestsCore(forestsToAdd);
			return this;
		}

		public ContentRuleBuilder RemoveForests(params string[] forestsToRemove)
		{
			RemoveForestsCore(forestsToRemove);
			return this;
		}

		/// <summary>
		/// Merges the reference lists the same way the copy constructor builds them, with mappings
		/// for the attribute lists only. It then adds the other rule's forests and any extra forest
		/// names to the rule itself.
		/// </summary>
		public ContentRuleBuilder MergeWith(
			ContentRule other, 
			IDictionary<string, string> attributeMappings = null, 
			string[] additionalForestNames = null)
		{
			auxiliaryClasses.MergeWith(other.AuxiliaryClasses, null, additionalForestNames);
			requiredAttributes.MergeWith(other.RequiredAttributes, attributeMappings, additionalForestNames);
			optionalAttributes.MergeWith(other.OptionalAttributes, attributeMappings, additionalForestNames);

			if (other.Forests != null && other.Forests.Count > 0)
				AddForestsCore(other.Forests.ToArray());

			if (additionalForestNames != null && additionalForestNames.Length > 0)
				AddForestsCore(additionalForestNames);

			return this;
		}

		/// <summary>
		/// Each call builds a new ContentRule whose reference arrays come from the current contents
		/// of the three builders.
		/// </summary>
		public ContentRule Build(BuildSchemaContext context)
		{
			return new ContentRule(this, context);
		}
	}
}
