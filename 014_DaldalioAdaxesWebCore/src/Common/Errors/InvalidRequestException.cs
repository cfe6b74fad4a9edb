/*
 * An API error reported with the code "invalidRequest". It folds model-binding validation errors
 * into its message and hands the raw ModelStateDictionary to the client through an
 * InvalidRequestErrorDto. Every constructor except the parameterless one passes its text through
 * BuildMessage, so a null message becomes the generic invalid-parameters text.
 */
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Common.Errors;

public class InvalidRequestException : ApiBaseException
{
    private readonly ModelStateDictionary modelState;

    protected override string Code => "invalidRequest";

    public InvalidRequestException()
        : base(Strings.InvalidRequestParameters)
    {
    }

    public InvalidRequestException(string message)
        : base(BuildMessage(message, null))
    {
    }

    /// <summary>
    /// Only this constructor keeps the dictionary. With every other constructor, ModelState is null
    /// in the DTO.
    /// </summary>
    public InvalidRequestException(string message, ModelStateDictionary modelState)
        : base(BuildMessage(message, modelState))
    {
        this.modelState = modelState;
    }

    public InvalidRequestException(string message, Exception innerException)
        : base(BuildMessage(message, null), innerException)
    {
    }

    public override ErrorDto ToDto()
    {
        return new InvalidRequestErrorDto
        {
            Message = Message,
            Code = Code,
            ModelState = ModelState
        };
    }

    public ModelStateDictionary ModelState => modelState;

    public static InvalidRequestException CreateFieldEmpty(string fieldName)
    {
        return new InvalidRequestException(
            string.Format(CultureInfo.CurrentCulture, Strings.ErrorFieldCannotBeEmpty, fieldName));
    }

    /// <summary>
    /// Returns the message alone when no error has text. With exactly one error it appends a space
    /// and that error. With more it puts each error on its own line, indented and dashed. Example:
    /// "Bad input" with errors "A" and "B" gives "Bad input", then "  -A", then "  -B".
    /// </summary>
    public static string BuildMessage(string message, ModelStateDictionary modelState)
    {
        if (message == null)
        {
            message = Strings.InvalidRequestParameters;
        }

        // Returns early, so a missing dictionary and a valid one give the same result.
        if (modelState == null || modelState.ErrorCount == 0)
        {
            return message;
        }

        var result = new StringBuilder(message);

        var messages = new List<string>(modelState.ErrorCount);
        foreach (var item in modelState)
        {
            foreach (var error in item.Value.Errors)
            {
                if (!string.IsNullOrEmpty(error.ErrorMessage))
                {
                    messages.Add(error.ErrorMessage);
                }
            }
        }

        // Errors with empty text are skipped, so ErrorCount can be nonzero while nothing is
        // appended.
        if (messages.Count == 0)
        {
            return result.ToString();
        }

        if (messages.Count == 1)
        {
            result.Append(" ");
            result.Append(messages[0]);
            return result.ToString();
        }

        foreach (string error in messages)
        {
            result.AppendLine();
            result.Append(CultureInfo.CurrentCulture, $"  -{error}");
        }

        return result.ToString();
    }
} // end of class InvalidRequestException
