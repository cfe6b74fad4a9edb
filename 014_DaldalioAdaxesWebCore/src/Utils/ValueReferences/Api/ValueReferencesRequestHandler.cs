/*
 * A single handler class serves three requests about value references. It validates an expression,
 * parses one date-time reference into a DTO, and formats such a DTO back into reference text.
 * Parsing and formatting work in opposite directions over the same parts: property name, date
 * modifier with add-offsets, optional set-time, UTC conversion and format string. All three run
 * synchronously and return completed tasks, and the cancellation tokens are never read. Parse
 * failures raise an InvalidRequestException with localized text.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	[ServiceRegistration(typeof(IRequestHandler<ValidateValueReferenceRequest, ValidateValueReferenceResult>))]
	[ServiceRegistration(typeof(IRequestHandler<ParseDateTimeValueReferenceRequest, DateTimeValueReferenceDto>))]
	[ServiceRegistration(typeof(IRequestHandler<FormatDateTimeValueReferenceRequest, string>))]
	public class ValueReferencesRequestHandler
		: IRequestHandler<ValidateValueReferenceRequest, ValidateValueReferenceResult>,
			IRequestHandler<ParseDateTimeValueReferenceRequest, DateTimeValueReferenceDto>,
			IRequestHandler<FormatDateTimeValueReferenceRequest, string>
	{
		/// <summary>
		/// Supplies the localized text for the parse error; no other handler method uses it.
		/// </summary>
		private IResourceProvider resources;

		public ValueReferencesRequestHandler(IResourceProvider resources)
		{
			this.resources = resources;
		}

		/// <inheritdoc/>
		public Task<ValidateValueReferenceResult> Handle(ValidateValueReferenceRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			// A null or empty expression counts as valid and has no invalid references.
			if (string.IsNullOrEmpty(request.Expression))
			{
				return Task.FromResult(new ValidateValueReferenceResult(true, null));
			}

			var expr = new ValueReferenceExpression(request.Expression);
			// The expression is valid when parsing found no invalid references; otherwise the
			// result lists each one as an array.
			if (expr.InvalidReferences.Count == 0)
			{
				return Task.FromResult(new ValidateValueReferenceResult(true, null));
			}

			return Task.FromResult(new ValidateValueReferenceResult(false, expr.InvalidReferences.ToArray()));
		}

		/// <inheritdoc/>
		public Task<DateTimeValueReferenceDto> Handle(ParseDateTimeValueReferenceRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			DateTimeValueReferenceDto dt = null;

			// Use parser because the request expression may be a several references
			var parser = new ValueReferenceExpression(request.Expression);
			// Exactly one reference must be found: zero references, or two in one string, are
			// rejected with a localized InvalidRequestException.
			var r = parser.FindAllValueReferences();

			if (r.Count != 1)
			{
				throw new InvalidRequestException(this.resources.GetString("Directory.InvalidValRefSpecified"));
			}

			var reference = r[0];

			// Only PropertyNameOrAlias is copied here; Modifier and Format stay null unless they
			// are found below.
			dt = new DateTimeValueReferenceDto
			{
				Property = reference.PropertyNameOrAlias,
			};

			// Modifier
			var dateModifier = reference.Modifier as DateValueReferenceModifier;
			// A modifier of any other kind is ignored, leaving dt.Modifier null.
			if (dateModifier != null)
			{
				dt.Modifier = new DateValueReferenceModifierDto()
				{
					AddYears = dateModifier.AddYears,
					AddMonths = dateModifier.AddMonths,
					AddDays = dateModifier.AddDays,
					AddHours = dateModifier.AddHours,
					AddMinutes = dateModifier.AddMinutes,
					AddSeconds = dateModifier.AddSeconds,
					ConvertToUtc = dateModifier.ConvertToUtc
				};

				// Only the hours and minutes of the set-time are kept, so 08:30:15 comes back as
				// Hours 8 and Minutes 30, with the seconds lost.
				if (dateModifier.SetTimeSpan != null)
				{
					dt.Modifier.SetTime = new Models.TimeDto
					{
						Hours = dateModifier.SetTimeSpan.Value.Hours,
						Minutes = dateModifier.SetTimeSpan.Value.Minutes
					};
				}
			}

			// Formatter
			if (reference.Formatters != null)
			{
				// Only the first FormatValueReferenceFormatter is used and other formatter kinds
				// are skipped; if none exists, Format stays null.
				var fmt = reference.Formatters.FirstOrDefault(x => x is FormatValueReferenceFormatter) as FormatValueReferenceFormatter;
				dt.Format = fmt?.Format;
			}

			return Task.FromResult(dt);
		}

		/// <inheritdoc/>
		public Task<string> Handle(FormatDateTimeValueReferenceRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// Formatter
			ValueReferenceFormatter[] formatters = null;
			// ValueReference is dereferenced without a check, so callers must honour the request's
			// Required rule; a null or empty Format adds no formatter.
			if (!string.IsNullOrEmpty(request.ValueReference.Format))
			{
				formatters = new ValueReferenceFormatter[]
				{
					new FormatValueReferenceFormatter(request.ValueReference.Format)
				};
			}

			// Modifier
			DateValueReferenceModifier modifier = null;
			if (request.ValueReference.Modifier != null)
			{
				// The six add-offsets go to the constructor in order from years to seconds;
				// ConvertToUtc is set afterwards through the initializer.
				modifier = new DateValueReferenceModifier(request.ValueReference.Modifier.AddYears,
					request.ValueReference.Modifier.AddMonths,
					request.ValueReference.Modifier.AddDays,
					request.ValueReference.Modifier.AddHours,
					request.ValueReference.Modifier.AddMinutes,
					request.ValueReference.Modifier.AddSeconds)
				{
					ConvertToUtc = request.ValueReference.Modifier.ConvertToUtc
				};

				if (request.ValueReference.Modifier.SetTime != null)
				{
					// Set-time takes only hours and minutes, matching what parsing extracts, so
					// parse and format round-trip these fields.
					modifier.SetTimeModification(request.ValueReference.Modifier.SetTime.Hours,
						request.ValueReference.Modifier.SetTime.Minutes);
				}
			}


			// The reference text comes from ValueReference.ToString, built from the property,
			// formatters and modifier; formatters and modifier may each be null.
			var expr = new ValueReference(request.ValueReference.Property, formatters, modifier);

			return Task.FromResult(expr.ToString());
		}
	}
}
