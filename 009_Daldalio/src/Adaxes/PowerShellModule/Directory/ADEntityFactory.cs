/*
 * Builds an ADEntity from one directory search result. Create always runs the same three steps in
 * order: ValidateSearchResult, CreateInstance and AddADObjectProperties. Subclasses can override
 * each step; here ValidateSearchResult does nothing and CreateInstance ignores the path and
 * returns a plain ADEntity. Properties come first from the type descriptor given to the
 * constructor, then from raw search-result attributes.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class ADEntityFactory
	{
		public ADEntityFactory(ADEntityTypeDescriptor typeDescriptor)
		{
			this.typeDescriptor = typeDescriptor;
		}

		protected ADEntityTypeDescriptor TypeDescriptor
		{
			get
			{ return typeDescriptor; }
		}

		public ADEntity Create(AdmSearchResult searchResult, CreateADEntityContext context)
		{
			ValidateSearchResult(searchResult);
			ADEntity adEntity = CreateInstance(searchResult.AdsPath);
			AddADObjectProperties(adEntity, searchResult, context);
			return adEntity;
		}

		public virtual ADEntity CreateInstance(Adsi.AdsPath adsPath)
		{ return new ADEntity(); }

		/// <summary>
		/// A descriptor property is built when it loads by default, when "*" was requested, or when
		/// its name is in the requested set, compared case-insensitively. A null
		/// RequestedProperties list acts as an empty set, so only default properties are built and
		/// no raw attributes are added.
		/// </summary>
		protected virtual void AddADObjectProperties(ADEntity adEntity,
			AdmSearchResult searchResult, CreateADEntityContext context)
		{
			HashSet<string> requestedPropertiesSet;
			if (context.RequestedProperties != null)
			{ requestedPropertiesSet = new HashSet<string>(context.RequestedProperties,
				StringComparer.OrdinalIgnoreCase); }
			else
			{ requestedPropertiesSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase); }

			bool createAllProps = requestedPropertiesSet.Contains("*");
			HashSet<string> directoryAttributes = new HashSet<string>(
				StringComparer.OrdinalIgnoreCase);

			// The attributes each built property reads are recorded, so the "*" pass below does
			// not add them again as separate raw properties.
			foreach (var adProperty in TypeDescriptor.Properties)
			{
				if ((adProperty.Value.LoadByDefault || createAllProps) ||
					requestedPropertiesSet.Contains(adProperty.Value.PropertyName))
				{
					var property = adProperty.Value.ValueProcessor.BuildADProperty(searchResult,
						context.Connection);
					if (property != null)
					{
						adEntity.Properties.Add(property);
						foreach (var directoryAttribute in
							adProperty.Value.ValueProcessor.DirectoryAttributes)
						{
							directoryAttributes.Add(directoryAttribute);
						}
					}
				}
			}

			// the unknown properties that was requested (or all) are added to ADEntity's properties
			foreach (var sourceProperty in searchResult.Properties)
			{
				// A raw attribute is skipped when a property with its name is already present.
				// Otherwise it is added through the unknown-property descriptor if its name was
				// requested explicitly, even when a descriptor already read it. Under "*" it is
				// added only when no built property read it.
				if (adEntity.Properties.Contains(sourceProperty.Name) == false)
				{
					bool createProp = false;
					if (requestedPropertiesSet.Contains(sourceProperty.Name))
					{ createProp = true; }
					else if (createAllProps && !directoryAttributes.Contains(sourceProperty.Name))
					{ createProp = true; }
					if (createProp)
					{
						var adProperty = ADPropertyDescriptor.GetDescriptorForUnknownProperty(
							sourceProperty.Name).ValueProcessor.BuildADProperty(
							searchResult, context.Connection);
						if (adProperty != null)
						{ adEntity.Properties.Add(adProperty); }
					}
				}
			}
		}

		protected virtual void ValidateSearchResult(AdmSearchResult searchResult)
		{ }

		private readonly ADEntityTypeDescriptor typeDescriptor;
	}
}
