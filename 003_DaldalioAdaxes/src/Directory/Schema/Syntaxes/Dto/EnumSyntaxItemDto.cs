/*
 * Builds arrays of value and display-name pairs for enumeration syntaxes, taking either
 * dictionaries of resource identifiers or flag descriptors as input. Int keys stay int, and long
 * keys are wrapped in LargeIntegerDto. Display names are looked up through
 * LocalizationContext.Current, so the text depends on the localization context that is current at
 * call time.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto
{
	public class EnumSyntaxItemDto<T>
	{
		public T Value { get; set; }
		public string DisplayName { get; set; }

		/// <summary>
		/// The factories return fixed element types whatever T is, so the type argument used to
		/// call them has no effect.
		/// </summary>
		internal static EnumSyntaxItemDto<int>[] CreateFrom(IDictionary<int, InjectableResourceId> source)
		{
			EnumSyntaxItemDto<int>[] result = new EnumSyntaxItemDto<int>[source.Count];

			int index = 0;
			// The array follows the dictionary's enumeration order, and each entry's display name
			// is looked up from its resource identifier.
			foreach (KeyValuePair<int, InjectableResourceId> enumItem in source)
			{
				result[index] = new EnumSyntaxItemDto<int>
				                	{
				                		Value = enumItem.Key,
				                		DisplayName = LocalizationContext.Current.GetString(enumItem.Value)
				                	};
				index++;
			}

			return result;
		}

		internal static EnumSyntaxItemDto<LargeIntegerDto>[] CreateFrom(IDictionary<long, InjectableResourceId> source)
		{
			EnumSyntaxItemDto<LargeIntegerDto>[] result = new EnumSyntaxItemDto<LargeIntegerDto>[source.Count];

			int index = 0;
			foreach(KeyValuePair<long, InjectableResourceId> enumItem in source)
			{
				result[index] = new EnumSyntaxItemDto<LargeIntegerDto>
				                	{
				                		Value = new LargeIntegerDto(enumItem.Key),
				                		DisplayName = LocalizationContext.Current.GetString(enumItem.Value)
				                	};
				index++;
			}

			return result;
		}

		internal static EnumSyntaxItemDto<int>[] CreateFrom(FlagDescriptor<int>[] source)
		{
			EnumSyntaxItemDto<int>[] result = new EnumSyntaxItemDto<int>[source.Length];
			for (int i = 0; i < source.Length; i++)
			{
				// A descriptor that has a resource identifier is localized. Otherwise its own
				// DisplayName is used unchanged.
				result[i] = new EnumSyntaxItemDto<int>
				              	{
				              		Value = source[i].Flag,
				              		DisplayName = source[i].ResourceId.HasValue ? LocalizationContext.Current.GetString(source[i].ResourceId.Value) : source[i].DisplayName
				              	};
			}
			return result;
		}

		internal static EnumSyntaxItemDto<LargeIntegerDto>[] CreateFrom(FlagDescriptor<long>[] source)
		{
			EnumSyntaxItemDto<LargeIntegerDto>[] result = new EnumSyntaxItemDto<LargeIntegerDto>[source.Length];
			for (int i = 0; i < source.Length; i++)
			{
				// Works like the int overload, except that each flag is wrapped in
				// LargeIntegerDto.
				result[i] = new EnumSyntaxItemDto<LargeIntegerDto>
				            	{
				            		Value = new LargeIntegerDto(source[i].Flag),
				            		DisplayName = source[i].ResourceId.HasValue ? LocalizationContext.Current.GetString(source[i].ResourceId.Value) : source[i].DisplayName
				            	};
			}
			return result;
		}
	}
}
