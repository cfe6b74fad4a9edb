/*
 * Converts value references between expression text and a structured DTO in both directions.
 * Parsing scans the expression and requires exactly one reference. It then asks the injected parse
 * context whether the property is a date, and copies either the date modifier or the text
 * formatters and padding modifier into the matching DTO. Formatting does the reverse: it rebuilds
 * formatter and modifier objects from the DTO and lets a new ValueReference render itself as text.
 * Both handlers share only the resources provider and parse context set in the constructor.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	/// Handles <see cref="ParseValueReferenceRequest"/> and <see cref="FormatValueReferenceRequest"/> requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<ParseValueReferenceRequest, ValueReferenceDto>))]
	[ServiceRegistration(typeof(IRequestHandler<FormatValueReferenceRequest, string>))]
	public class ParseFormatValueReferencesRequestHandler :
		IRequestHandler<ParseValueReferenceRequest, ValueReferenceDto>, 
		IRequestHandler<FormatValueReferenceRequest, string>
	{
		/// <summary>
		/// Used only to build the localized message when an expression does not hold exactly one
		/// reference.
		/// </summary>
		private readonly IResourceProvider resources;
		/// <summary>
		/// Decides, from the property name or alias and the request options, which date or text
		/// type a parsed reference gets.
		/// </summary>
		private readonly ParseValueReferenceContext parseValRefContext;

		/// <summary>
		/// Initializes a new instance of the <see cref="ParseFormatValueReferencesRequestHandler"/> class.
		/// </summary>
		/// <param name="resources">The localized resources provider.</param>
		/// <param name="parseValRefContext">The context used to parse value references.</param>
		public ParseFormatValueReferencesRequestHandler(
			IResourceProvider resources, 
			ParseValueReferenceContext parseValRefContext)
		{
			this.resources = resources;
			this.parseValRefContext = parseValRefContext;
		}

		/// <inheritdoc/>
		public Task<ValueReferenceDto> Handle(
			ParseValueReferenceRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, "request");

			var expression = new ValueReferenceExpression(request.Expression);
			IList<ValueReference> valRefs = expression.FindAllValueReferences();
			// Plain text with no reference and an expression with two or more references are both
			// rejected, since the DTO can describe only one reference.
			if (valRefs.Count != 1)
			{
				throw new Common.Errors.InvalidRequestException(resources.GetString("Directory.InvalidValRefSpecified_Srv"));
			}

			ValueReference valRef = valRefs[0];
			ValueReferenceType referenceType = this.parseValRefContext.GetValRefType(valRef.PropertyNameOrAlias, request.Options);
			if (referenceType == ValueReferenceType.Date)
			{
				return Task.FromResult(CreateValueReferenceDate(valRef));
			}
			return Task.FromResult(CreateValueReferenceText(referenceType, valRef));
		}

		/// <inheritdoc/>
		public Task<string> Handle(
			FormatValueReferenceRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, "request");

			ValueReferenceDto valRef = request.ValueReference;
			ValueReferenceModifier modifier = null;
			// Formatters are collected in order: a Format formatter, if any, comes before the
			// letter-case formatter.
			List<ValueReferenceFormatter> formatters = new List<ValueReferenceFormatter>();
			// A null or empty Format adds no formatter, so the rendered reference carries no
			// format part.
			if (!string.IsNullOrEmpty(valRef.Format))
			{
				formatters.Add(new FormatValueReferenceFormatter(valRef.Format));
			}

			
			// The DTO's Type decides the cast below, so a Date type needs a ValueReferenceDateDto
			// instance and any other type needs a ValueReferenceTextBaseDto; a mismatch throws
			// InvalidCastException.
			if (valRef.Type == ValueReferenceType.Date)
			{
				var dateRef = (ValueReferenceDateDto)valRef;
				DateValueReferenceModifierDto dtModifierOptions = dateRef.Modifier;
				// Without modifier options the date reference is rendered with no modifier at all.
				if (dtModifierOptions != null)
				{
					var dtModifier =
						new DateValueReferenceModifier(
								dtModifierOptions.AddYears,
								dtModifierOptions.AddMonths,
								dtModifierOptions.AddDays,
								dtModifierOptions.AddHours,
								dtModifierOptions.AddMinutes,
								dtModifierOptions.AddSeconds)
						{
							ConvertToUtc = dtModifierOptions.ConvertToUtc
						};
					// The set-time override is optional and is applied separately from the offsets
					// passed to the constructor.
					if (dtModifierOptions.SetTime != null)
					{
						dtModifier.SetTimeModification(dtModifierOptions.SetTime.Hours, dtModifierOptions.SetTime.Minutes);
					}
					modifier = dtModifier;
				}
			}
			else
			{
				var textRef = (ValueReferenceTextBaseDto)valRef;
				if (textRef.LetterCase.HasValue)
				{
					// Any LetterCase value other than Upper selects the lower-case formatter.
					TextCaseValueReferenceFormatter caseFormatter = textRef.LetterCase == ValueReferenceLetterCase.Upper
						? TextCaseValueReferenceFormatter.ToUpperFormatter
						: TextCaseValueReferenceFormatter.ToLowerFormatter;
					formatters.Add(caseFormatter);
				}

				if (textRef.MaxLeadingChars.HasValue)
				{
					// Only the first character of PaddingChar is used; for example "0x" pads with
					// '0'. A null or empty string passes no padding character.
					char? paddingChar = !string.IsNullOrEmpty(textRef.PaddingChar) 
						? (char?)textRef.PaddingChar[0] 
						: null;
					modifier = new StringValueReferenceModifier(textRef.MaxLeadingChars.Value, paddingChar);
				}
			}

			// ToString renders the DTO's property together with the collected formatters and
			// modifier as expression text.
			var formattedValRef = new ValueReference(valRef.Property, formatters.ToArray(), modifier);
			return Task.FromResult(formattedValRef.ToString());
		}

		/// <summary>
		/// Builds the date DTO from a parsed reference. It copies the modifier's offsets, UTC flag
		/// and optional set time, and the format string of the first format formatter found.
		/// </summary>
		private static ValueReferenceDto CreateValueReferenceDate(ValueReference valueRef)
		{
			var result = new ValueReferenceDateDto
			{
				Property = valueRef.PropertyNameOrAlias
			};

			var dtModifier = valueRef.Modifier as DateValueReferenceModifier;
			if (dtModifier != null)
			{
				result.Modifier = new DateValueReferenceModifierDto
				{
					AddYears = dtModifier.AddYears,
					AddMonths = dtModifier.AddMonths,
					AddDays = dtModifier.AddDays,
					AddHours = dtModifier.AddHours,
					AddMinutes = dtModifier.AddMinutes,
					AddSeconds = dtModifier.AddSeconds,
					ConvertToUtc = dtModifier.ConvertToUtc
				};
				// Only the hours and minutes of the set time are kept; any seconds in the parsed
				// time span are dropped.
				if (dtModifier.SetTimeSpan.HasValue)
				{
					result.Modifier.SetTime = new Models.TimeDto
					{
						Hours = dtModifier.SetTimeSpan.Value.Hours,
						Minutes = dtModifier.SetTimeSpan.Value.Minutes
					};
				}
			}


			if (valueRef.Formatters != null)
			{
				// If no format formatter exists, FirstOrDefault yields null and Format stays null.
				var formatDtFormatter =
					(FormatValueReferenceFormatter)System.Linq.Enumerable.FirstOrDefault(valueRef.Formatters,
						x => x is FormatValueReferenceFormatter);
				result.Format = formatDtFormatter?.Format;
			}

			return result;
		}

		/// <summary>
		/// Builds a text DTO of the type chosen by the parse context. If several format or case
		/// formatters appear, the last of each kind wins, because each assignment overwrites the
		/// one before.
		/// </summary>
		private static ValueReferenceDto CreateValueReferenceText(ValueReferenceType type, ValueReference valueRef)
		{
			ValueReferenceTextBaseDto result = ValueReferenceTextBaseDto.Create(type);
			result.Property = valueRef.PropertyNameOrAlias;
			if (valueRef.Formatters != null)
			{
				foreach (ValueReferenceFormatter formatter in valueRef.Formatters)
				{
					var formatStrFormatter = formatter as FormatValueReferenceFormatter;
					if (formatStrFormatter != null)
					{
						result.Format = formatStrFormatter.Format;
					}
					else
					{
						var letterCaseFormatter = formatter as TextCaseValueReferenceFormatter;
						if (letterCaseFormatter != null)
						{
							// Any formatting type other than ToLowerCase maps to Upper.
							bool isLower = letterCaseFormatter.FormattingType == TextCaseValueReferenceFormatterType.ToLowerCase;
							result.LetterCase = isLower ? ValueReferenceLetterCase.Lower : ValueReferenceLetterCase.Upper;
						}	
					}
				}
			}

			var strModifier = valueRef.Modifier as StringValueReferenceModifier;
			if (strModifier != null)
			{
				string paddingChar = strModifier.PaddingChar.ToString();
				// An empty string form of the padding character is stored as null, matching the
				// format handler, which treats null or empty as no padding.
				result.PaddingChar = string.IsNullOrEmpty(paddingChar) ? null : paddingChar;
				result.MaxLeadingChars = strModifier.Length;
			}

			return result;
		}
	}
}
