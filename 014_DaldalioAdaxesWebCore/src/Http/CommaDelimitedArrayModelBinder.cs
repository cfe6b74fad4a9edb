using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// Binds comma-delimited array parameters.
/// </summary>
/// <example>
/// <para>Bound parameters must be annotated with <see cref="ModelBinderAttribute"/> as follows.</para>
/// <code><![CDATA[// Request: ?myArrayParameter=1,2,3,4
/// // The following code would be found in the controller's method:
/// public IActionResult GetResponse([FromQuery, ModelBinder(typeof(CommaDelimitedArrayModelBinder))] int[] myArrayParameter)
/// {
///     // At runtime, myArrayParameter is an array containing {1,2,3,4}
///     return Ok();
/// }]]></code>
/// </example>
public class CommaDelimitedArrayModelBinder : IModelBinder
{
	/// <inheritdoc />
	/// <exception cref="ArgumentNullException"><paramref name="bindingContext"/> is <see langword="null"/>.</exception>
	public Task BindModelAsync(ModelBindingContext bindingContext)
	{
		if (bindingContext == null)
		{
			throw new ArgumentNullException(nameof(bindingContext));
		}

		string modelName = bindingContext.ModelName;

		ValueProviderResult valueProviderResult = bindingContext.ValueProvider.GetValue(modelName);
		// No value for this parameter leaves the result unset, so the model keeps its default and
		// is not marked as failed.
		if (valueProviderResult == ValueProviderResult.None)
		{
			return Task.CompletedTask;
		}

		// Recording the raw value lets validation errors report what the client sent, even when
		// conversion below fails.
		bindingContext.ModelState.SetModelValue(modelName, valueProviderResult);

		string? value = valueProviderResult.FirstValue;
		if (string.IsNullOrEmpty(value))
		{
			return Task.CompletedTask;
		}

		if (!bindingContext.ModelType.IsArray)
		{
			return Task.CompletedTask;
		}

		var elementType = bindingContext.ModelType.GetElementType();
		var typeConverter = TypeDescriptor.GetConverter(elementType);
		// Empty entries are dropped, so "1,,2," binds as two elements; whitespace around items is
		// not trimmed.
		var splitStrings = value.Split([","], StringSplitOptions.RemoveEmptyEntries);
		// String arrays skip the converter and reuse the split result directly.
		if (bindingContext.ModelType == typeof(string[]))
		{
			bindingContext.Result = ModelBindingResult.Success(splitStrings);
			return Task.CompletedTask;
		}

		// A value the element converter cannot parse throws here instead of producing a model
		// state error.
		var values = Array.ConvertAll(splitStrings, typeConverter.ConvertFromString);
		// ConvertAll yields object[]; copying into a typed array gives the int[] or similar that
		// the parameter expects.
		var destinationArray = Array.CreateInstance(elementType, values.Length);
		values.CopyTo(destinationArray, 0);
		bindingContext.Result = ModelBindingResult.Success(destinationArray);
		return Task.CompletedTask;
	}
}
