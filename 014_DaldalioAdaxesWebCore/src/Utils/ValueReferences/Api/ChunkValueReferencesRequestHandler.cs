/*
 * Splits a value-reference expression into display chunks for a MediatR request. Handle gets one
 * packed flag per character from the expression parser, unpacks each into a ChunkData, and feeds
 * the characters in order to one builder at a time. When the current builder refuses a character,
 * its result is flushed and CreateBuilder picks the next builder from that character. Plain runs
 * become strings, escaped boundary pairs become two-element arrays, and each bracketed reference
 * becomes a list built by BuilderValref through inner BuilderValrefPlain runs. The reference's
 * value type, looked up from its property name, decides how ambiguous letter-case and format
 * pieces are labelled.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi.ValueReferences;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

[ServiceRegistration(typeof(IRequestHandler<ChunkValueReferenceRequest, ValrefExpressionDto>))]
public class ChunkValueReferencesRequestHandler : IRequestHandler<ChunkValueReferenceRequest, ValrefExpressionDto>
{
    //
    // Data
    //

    private readonly ParseValueReferenceContext parseValRefContext;


    //
    // Constructor
    //

    public ChunkValueReferencesRequestHandler(ParseValueReferenceContext parseValRefContext)
    {
        this.parseValRefContext = parseValRefContext;
    }


    //
    // Request Handler
    //
    
    public Task<ValrefExpressionDto> Handle(ChunkValueReferenceRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The parser returns one uint per position of the expression, and the loop reads flags[i]
        // together with expression[i], so both are walked with the same index.
        var valRefExpression = new AdmValueReferenceExpression();
        var expression = request.Expression;
        uint[] flags = valRefExpression.ParseExpression(request.Expression);

        // count is the last index, not the length. With an empty flags array it is -1, the loop
        // never runs and Items comes back empty.
        var count = flags.Length - 1;
        var chunks = new List<object>();

        // Starting with a plain-text builder means a leading plain run needs no special case. If
        // the first character is not plain text, this builder refuses it, and its empty result,
        // null, is not added.
        var builder = (BuilderBase)new BuilderPlainText();

        for (var i = 0; i <= count; i++)
        {
            var chunk = new ChunkData(flags[i], expression[i]);
            
            // On refusal the current builder's result is flushed first, which keeps chunks in
            // expression order. The next builder is then chosen from the refused character itself.
            if (!builder.TryAdd(chunk))
            {
                var oldChunk = builder.GetChunk();
                if (oldChunk != null)
                {
                    chunks.Add(oldChunk);
                }

                // The character the old builder refused is offered to the new one, so it begins
                // the next chunk.
                builder = CreateBuilder(chunk, request.Options)!;
                builder.TryAdd(chunk);
            }

            // The last character has no successor whose refusal would flush the builder, so the
            // open chunk is flushed here, or it would be lost.
            if (i == count)
            {
                var lastChunk = builder.GetChunk();
                if (lastChunk != null)
                {
                    chunks.Add(lastChunk);
                }
            }
        }

        // Items mixes three shapes in order: a string for plain text, a ValrefChunkDto[] for an
        // escaped pair, and a List<ValrefChunkDto> for a reference. No asynchronous work is done,
        // so a completed task is returned.
        return Task.FromResult(
            new ValrefExpressionDto
            {
                Items = chunks.Cast<object>().ToArray()
            });
    }


    //
    // Private
    //

    private BuilderBase? CreateBuilder(ChunkData chunk, ParseValueReferenceOptionsDto? options)
    {
        // A Text character seen while the parser waits for a property name starts an escaped pair,
        // and any other Text character starts plain text. A StartEndChar in WaitPropertyName, the
        // opening boundary, starts a reference. Every other combination yields null.
        if (chunk.Type == ValueReferenceChunkType.Text)
        {
            if (chunk.State == ValueReferenceParserState.WaitPropertyName)
            {
                return new BuilderValrefEscapedChar();
            }
            else
            {
                return new BuilderPlainText();
            }
        }
        else if (chunk.Type == ValueReferenceChunkType.StartEndChar && chunk.State == ValueReferenceParserState.WaitPropertyName)
        {
            // Each reference builder gets the handler's context and the request options for its
            // type lookup.
            return new BuilderValref(parseValRefContext, options);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// One character together with the chunk type and parser state unpacked from its parser flag.
    /// </summary>
    private struct ChunkData
    {
        public char Char;
        public ValueReferenceChunkType Type;
        public ValueReferenceParserState State;


        //
        // Constructor
        //

        public ChunkData(uint item, char @char)
        {
            Char = @char;
            // The high 16 bits carry the chunk type and the low 16 bits the parser state. For
            // example, 0x00030002 gives Type 3 and State 2, each cast straight to its enum.
            Type = (ValueReferenceChunkType)(item >> 16);
            State = (ValueReferenceParserState)(item & 0xFFFFu);
        }
    }


    /// <summary>
    /// TryAdd returns false for a character that does not belong to the chunk being built and
    /// leaves it to the caller. GetChunk returns the finished chunk, or null when a builder has
    /// nothing to emit.
    /// </summary>
    private abstract class BuilderBase
    {
        public abstract bool TryAdd(ChunkData chunk);

        public abstract object? GetChunk();
    }


    //
    // Builders
    //

    private class BuilderPlainText : BuilderBase
    {
        #region Data
        
        private StringBuilder text = new StringBuilder();
        #endregion

        public override bool TryAdd(ChunkData chunk)
        {
            // Only characters that are plain text by both type and parser state belong here. Text
            // characters in any other state are refused.
            if (chunk.Type == ValueReferenceChunkType.Text
                &&  chunk.State == ValueReferenceParserState.Text)
            {
                text.Append(chunk.Char);
                return true;
            }
            return false;
        }

        public override object? GetChunk()
        {
            var result = text.ToString();
            // An empty builder yields null, so the caller adds no empty string.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return null;
        }
    }
    

    /// <summary>
    /// Builds one bracketed reference, from its opening boundary character up to its closing one,
    /// as an ordered list of ValrefChunkDto. Runs between the boundaries go to one inner builder at
    /// a time, with the same flush-on-refusal pattern Handle uses.
    /// </summary>
    private class BuilderValref : BuilderBase
    {
        #region Data

        private readonly ParseValueReferenceContext context;
        private readonly ParseValueReferenceOptionsDto? options;

        /// <summary>
        /// The inner builder collecting the current run inside the reference, or null between runs.
        /// </summary>
        private BuilderBase? builder;
        /// <summary>
        /// Set once the closing boundary is added. From then on every character is refused, so
        /// Handle starts a new chunk.
        /// </summary>
        private bool hasCloseChar;
        /// <summary>
        /// Cached value-reference type, filled by GetValRefType once a non-empty property name has
        /// been collected.
        /// </summary>
        private ValueReferenceType? valrefType;
        /// <summary>
        /// Finished pieces in input order. An inner builder's run is appended only when it is
        /// flushed.
        /// </summary>
        private List<ValrefChunkDto> chunks = [];
        #endregion

        #region Constructor

        public BuilderValref(ParseValueReferenceContext context, ParseValueReferenceOptionsDto? options)
        {
            this.context = context;
            this.options = options;
        }
        #endregion

        public override bool TryAdd(ChunkData chunk)
        {
            // After the closing boundary the reference is complete, so the character goes back to
            // Handle.
            if (hasCloseChar)
            {
                return false;
            }

            if (builder != null)
            {
                if (builder.TryAdd(chunk))
                {
                    return true;
                }
                else
                {
                    // The inner builder refused the character, so its run is complete. Appending
                    // it before the boundary checks also makes a just-finished property name
                    // visible to GetValRefType when the next inner builder is picked.
                    var oldChunk = (ValrefChunkDto?)builder.GetChunk();
                    if (oldChunk != null)
                    {
                        chunks.Add(oldChunk);
                    }
                    builder = null;
                }
            }

            // Boundaries are told apart by parser state: a StartEndChar in WaitPropertyName opens
            // the reference, and one in Text closes it.
            if (chunk.Type == ValueReferenceChunkType.StartEndChar && chunk.State == ValueReferenceParserState.WaitPropertyName)
            {
                chunks.Add(new ValrefChunkDto
                {
                    Type = ValrefChunkType.BoundaryCharOpen,
                    Text = chunk.Char.ToString()
                });
                return true;
            }
            else if (chunk.Type == ValueReferenceChunkType.StartEndChar && chunk.State == ValueReferenceParserState.Text)
            {
                chunks.Add(new ValrefChunkDto
                {
                    Type = ValrefChunkType.BoundaryCharClose,
                    Text = chunk.Char.ToString()
                });
                hasCloseChar = true;
                return true;
            }

            // Each inner builder is built from this character's own chunk type and, where given,
            // its state, so it accepts this first character.
            builder = CreateInnerBuilder(chunk)!;
            if (builder.TryAdd(chunk))
            {
                return true;
            }

            return false;
        }

        public override object GetChunk()
        {
            // Flush the run still open in the inner builder, because the closing boundary or the
            // end of input never caused it to be refused.
            if (builder != null)
            {
                var lastChunk = (ValrefChunkDto?)builder.GetChunk();
                if (lastChunk != null)
                {
                    chunks.Add(lastChunk);
                }
                builder = null;
            }

            // A reference with no closing boundary is incomplete, so every piece is marked
            // invalid. This is skipped when a piece is already invalid from an Error run, so in
            // that case only those pieces stay marked.
            if (!hasCloseChar && !HasErrorChunk())
            {
                foreach (var chunk in chunks)
                {
                    chunk.Invalid = true;
                }
            }

            // Ambiguous pieces take whichever role is not already present. With a FormatPrefix
            // present, LetterCaseOrFormat becomes LetterCase and SeparatorLetterCaseOrFormat
            // becomes SeparatorLetterCase. With only a LetterCase present they become FormatPrefix
            // and SeparatorFormat. When both are present they resolve to the letter-case pair, and
            // when neither is present they stay ambiguous.
            bool hasFormat = false;
            bool hasTextCase = false;
            foreach (var chunk in chunks)
            {
                switch (chunk.Type)
                {
                    case ValrefChunkType.LetterCase:
                        hasTextCase = true;
                        break;
                    case ValrefChunkType.FormatPrefix:
                        hasFormat = true;
                        break;
                }
            }

            if (hasFormat || hasTextCase)
            {
                foreach (var chunk in chunks)
                {
                    if (chunk.Type == ValrefChunkType.SeparatorLetterCaseOrFormat)
                    {
                        chunk.Type = hasFormat ? ValrefChunkType.SeparatorLetterCase : ValrefChunkType.SeparatorFormat;
                    }

                    if (chunk.Type == ValrefChunkType.LetterCaseOrFormat)
                    {
                        chunk.Type = hasFormat ? ValrefChunkType.LetterCase : ValrefChunkType.FormatPrefix;
                    }
                }
            }
          
            // Returns the list itself, never null, so Handle always adds a reference chunk.
            return chunks;
        }
        
        private bool HasErrorChunk()
        {
            foreach (var chunk in chunks)
            {
                // A single invalid piece is enough to skip the blanket marking in GetChunk.
                if (chunk.Invalid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the parser's chunk type to the display type of a new BuilderValrefPlain. Where the
        /// role depends on the property, the value type picks it.
        /// </summary>
        private BuilderBase? CreateInnerBuilder(ChunkData chunk)
        {
            // Resolved before the switch even for chunk types that do not need it. While no
            // property name has been collected, this is the enum's default value.
            var type = GetValRefType();

            switch (chunk.Type)
            {
                case ValueReferenceChunkType.PropertyName:
                    return new BuilderValrefPlain(ValrefChunkType.PropertyName, chunk.Type);

                case ValueReferenceChunkType.TextCase:
                    return new BuilderValrefPlain(GetTextCaseChunkType(type), chunk.Type);

                case ValueReferenceChunkType.FormatValueStart:
                    return new BuilderValrefPlain(GetFormatValueStartChunkType(type), chunk.Type);

                case ValueReferenceChunkType.FormatValueEnd:
                    return new BuilderValrefPlain(GetFormatValueEndChunkType(type), chunk.Type);

                case ValueReferenceChunkType.FormatValue:
                    return new BuilderValrefPlain(GetFormatValueChunkType(type), chunk.Type);

                case ValueReferenceChunkType.FormatDelimiter:
                    // The delimiter's label follows from what the parser expects next: a letter
                    // case, a letter case or format, a format, or otherwise a format prefix chosen
                    // by value type. Passing the state makes the builder accept only delimiter
                    // characters in that same state.
                    if (chunk.State == ValueReferenceParserState.WaitTextCase)
                    {
                        return new BuilderValrefPlain(ValrefChunkType.SeparatorLetterCase, chunk.Type, chunk.State);
                    }
                    if (chunk.State == ValueReferenceParserState.WaitTextCaseOrFormat)
                    {
                        return new BuilderValrefPlain(GetSeparatorWaitTextCaseOrFormatChunkType(type), chunk.Type, chunk.State);
                    }
                    if (chunk.State == ValueReferenceParserState.WaitFormat)
                    {
                        return new BuilderValrefPlain(GetSeparatorWaitFormatChunkType(type), chunk.Type, chunk.State);
                    }
                    return new BuilderValrefPlain(GetFormatPrefixChunkType(type), chunk.Type, chunk.State);

                case ValueReferenceChunkType.TextModificationDelimiter:
                    return new BuilderValrefPlain(GetTextModificationDelimiterChunkType(type, chunk.State), chunk.Type, chunk.State);

                case ValueReferenceChunkType.TextModificationLength:
                    return new BuilderValrefPlain(ValrefChunkType.MaxChars, chunk.Type);

                case ValueReferenceChunkType.TextModificationPaddingChar:
                    return new BuilderValrefPlain(ValrefChunkType.PaddingChar, chunk.Type);
                
                case ValueReferenceChunkType.DateModificationOperator:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationOperator, chunk.Type);
                
                case ValueReferenceChunkType.DateModificationValue:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationValue, chunk.Type);
                
                case ValueReferenceChunkType.DateModificationValueType:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationValueType, chunk.Type);
                
                case ValueReferenceChunkType.DateModificationTime:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationTime, chunk.Type);
                
                case ValueReferenceChunkType.DateTimeZone:
                    return new BuilderValrefPlain(ValrefChunkType.DateTimeZone, chunk.Type);

                // Error characters keep the Error input type but are labelled after the role the
                // parser was expecting, and are flagged invalid.
                case ValueReferenceChunkType.Error:
                    return CreateErrorChunkBuilder(chunk);

                default:
                    return null;
            }
        }

        private BuilderBase? CreateErrorChunkBuilder(ChunkData chunk)
        {
            // The label comes from the parser state in which the error arose, and states with no
            // specific mapping fall back to BoundaryCharClose. Each builder here also fixes the
            // state, so an error run breaks off when the state changes.
            switch (chunk.State)
            {
                case ValueReferenceParserState.WaitPropertyName:
                case ValueReferenceParserState.PropertyName:
                    return new BuilderValrefPlain(ValrefChunkType.PropertyName, chunk.Type, chunk.State, true);

                case ValueReferenceParserState.WaitTextCase:
                    return new BuilderValrefPlain(ValrefChunkType.LetterCase, chunk.Type, chunk.State, true);

                case ValueReferenceParserState.WaitTextCaseOrFormat:
                    return new BuilderValrefPlain(GetErrorWaitTextCaseOrFormatChunkType(GetValRefType()), chunk.Type, chunk.State, true);

                case ValueReferenceParserState.WaitFormat:
                case ValueReferenceParserState.Format:
                    return new BuilderValrefPlain(GetErrorWaitFormatChunkType(GetValRefType()), chunk.Type, chunk.State, true);

                case ValueReferenceParserState.WaitTextModification:
                case ValueReferenceParserState.TextModificationLength:
                    return new BuilderValrefPlain(ValrefChunkType.MaxChars, chunk.Type, chunk.State, true);

                case ValueReferenceParserState.WaitDateModificationOperator:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationOperator, chunk.Type, chunk.State, true);

                case ValueReferenceParserState.WaitDateModificationValue:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationValue, chunk.Type, chunk.State, true);

                case ValueReferenceParserState.DateModificationSetTime:
                    return new BuilderValrefPlain(ValrefChunkType.DateModificationTime, chunk.Type, chunk.State, true);

                case ValueReferenceParserState.DateModificationTimeZone:
                    return new BuilderValrefPlain(ValrefChunkType.DateTimeZone, chunk.Type, chunk.State, true);
                
                case ValueReferenceParserState.WaitEnd:
                    return new BuilderValrefPlain(ValrefChunkType.PaddingChar, chunk.Type, chunk.State, true);
                
                default:
                    return new BuilderValrefPlain(ValrefChunkType.BoundaryCharClose, chunk.Type, chunk.State, true);
            }
        }

        private ValueReferenceType GetValRefType()
        {
            // Looks up the type through the shared context from a non-empty PropertyName piece and
            // caches it. Every matching piece is looked up, so with several names the last one
            // wins. Until a name is found nothing is cached, the scan repeats on the next call,
            // and the enum default is returned.
            if (valrefType.HasValue)
            {
                return valrefType.Value;
            }

            foreach (var chunk in chunks)
            {
                if (chunk.Type == ValrefChunkType.PropertyName)
                {
                    var name = chunk.Text;
                    if (!string.IsNullOrEmpty(name))
                    {
                        valrefType = context.GetValRefType(name, options);
                    }
                }
            }

            return valrefType.GetValueOrDefault();
        }

        /// <summary>
        /// Linear scan of the collected pieces for one display type, used to tell whether an
        /// ambiguous LetterCaseOrFormat piece already came before.
        /// </summary>
        private bool HasChunk(ValrefChunkType type)
        {
            foreach(var chunk in chunks)
            {
                if (chunk.Type == type)
                {
                    return true;
                }
            }
            return false;
        }

        private ValrefChunkType GetTextCaseChunkType(ValueReferenceType type)
        {
            // After an earlier ambiguous piece, this text case is taken as LetterCase. Otherwise
            // Username, Email and Dn values leave the role open as LetterCaseOrFormat, to be
            // settled in GetChunk, and other types get LetterCase.
            if (HasChunk(ValrefChunkType.LetterCaseOrFormat))
            {
                return ValrefChunkType.LetterCase;
            }
            if (type == ValueReferenceType.Username || type == ValueReferenceType.Email || type == ValueReferenceType.Dn)
            {
                return ValrefChunkType.LetterCaseOrFormat;
            }
            return ValrefChunkType.LetterCase;
        }

        private ValrefChunkType GetFormatPrefixChunkType(ValueReferenceType type)
        {
            // Follows the same order as GetTextCaseChunkType. After an ambiguous piece this is
            // FormatPrefix, and Date values also get FormatPrefix. Username, Email and Dn stay
            // ambiguous, and other types get DummyFormatPrefix.
            if (HasChunk(ValrefChunkType.LetterCaseOrFormat))
            {
                return ValrefChunkType.FormatPrefix;
            }
            if (type == ValueReferenceType.Date)
            {
                return ValrefChunkType.FormatPrefix;
            }
            if (type == ValueReferenceType.Username || type == ValueReferenceType.Email || type == ValueReferenceType.Dn)
            {
                return ValrefChunkType.LetterCaseOrFormat;
            }
            return ValrefChunkType.DummyFormatPrefix;
        }

        private ValrefChunkType GetErrorWaitFormatChunkType(ValueReferenceType type)
        {
            // An error in the format position is shown as FormatPrefix for Username, Email, Dn and
            // Date values, and as DummyFormatPrefix for other types.
            if (type == ValueReferenceType.Username ||
                type == ValueReferenceType.Email ||
                type == ValueReferenceType.Dn ||
                type == ValueReferenceType.Date)
            {
                return ValrefChunkType.FormatPrefix;
            }
            return ValrefChunkType.DummyFormatPrefix;
        }

        private ValrefChunkType GetErrorWaitTextCaseOrFormatChunkType(ValueReferenceType type)
        {
            var hasFormatPrefix = false;
            var hasLetterCase = false;
            var hasLetterCaseOrFormat = false;

            foreach (var chunk in chunks)
            {
                switch (chunk.Type)
                {
                    case ValrefChunkType.FormatPrefix:
                        hasFormatPrefix = true;
                        break;
                    case ValrefChunkType.LetterCase:
                        hasLetterCase = true;
                        break;
                    case ValrefChunkType.LetterCaseOrFormat:
                        hasLetterCaseOrFormat = true;
                        break;
                }
            }

            // When an ambiguous piece exists and a settled letter case or format prefix is also
            // present, the error is labelled BoundaryCharClose instead of as a further letter case
            // or format.
            if (hasLetterCaseOrFormat && (hasFormatPrefix || hasLetterCase))
            {
                return ValrefChunkType.BoundaryCharClose;
            }
            if (type == ValueReferenceType.Date)
            {
                return ValrefChunkType.FormatPrefix;
            }
            if (type == ValueReferenceType.Username || type == ValueReferenceType.Email || type == ValueReferenceType.Dn)
            {
                return ValrefChunkType.LetterCaseOrFormat;
            }
            return ValrefChunkType.LetterCase;
        }

        private static ValrefChunkType GetSeparatorWaitTextCaseOrFormatChunkType(ValueReferenceType type)
        {
            // For this separator, Date values get a format separator, and Username, Email and Dn
            // keep it ambiguous until GetChunk. Other types get a letter-case separator.
            if (type == ValueReferenceType.Date)
            {
                return ValrefChunkType.SeparatorFormat;
            }
            if (type == ValueReferenceType.Username || type == ValueReferenceType.Email || type == ValueReferenceType.Dn)
            {
                return ValrefChunkType.SeparatorLetterCaseOrFormat;
            }
            return ValrefChunkType.SeparatorLetterCase;
        }
        
        private static ValrefChunkType GetSeparatorWaitFormatChunkType(ValueReferenceType type)
        {
            // Same type split as GetErrorWaitFormatChunkType: the four format-capable types get
            // SeparatorFormat, and others get the Dummy separator.
            if (type == ValueReferenceType.Username ||
                type == ValueReferenceType.Email ||
                type == ValueReferenceType.Dn ||
                type == ValueReferenceType.Date)
            {
                return ValrefChunkType.SeparatorFormat;
            }
            return ValrefChunkType.DummySeparatorFormat;
        }

        private static ValrefChunkType GetTextModificationDelimiterChunkType(ValueReferenceType type, ValueReferenceParserState state)
        {
            // The delimiter's own parser state identifies padding-char, set-time, time-zone and
            // date-modification separators. In any other state, Date values get a
            // date-modification separator and other types a max-chars separator.
            switch (state)
            {
                case ValueReferenceParserState.TextModificationPaddingChar:
                    return ValrefChunkType.SeparatorPaddingChar;
                case ValueReferenceParserState.WaitDateModificationSetTime:
                    return ValrefChunkType.SeparatorTime;
                case ValueReferenceParserState.WaitDateModificationTimeZone:
                    return ValrefChunkType.SeparatorTimeZone;
                case ValueReferenceParserState.DateModificationValue:
                    return ValrefChunkType.SeparatorDateModification;
            }

            if (type == ValueReferenceType.Date)
            {
                return ValrefChunkType.SeparatorDateModification;
            }

            return ValrefChunkType.SeparatorMaxChars;
        }

        private static ValrefChunkType GetFormatValueStartChunkType(ValueReferenceType type)
        {
            // Email, Username, Dn and Date each get their own opening label, and any other type
            // gets the Dummy one.
            switch (type)
            {
                case ValueReferenceType.Email:
                    return ValrefChunkType.EmailFormatBoundaryCharOpen;
                case ValueReferenceType.Username:
                    return ValrefChunkType.UsernameFormatBoundaryCharOpen;
                case ValueReferenceType.Dn:
                    return ValrefChunkType.DnFormatBoundaryCharOpen;
                case ValueReferenceType.Date:
                    return ValrefChunkType.DateFormatBoundaryCharOpen;
                default:
                    return ValrefChunkType.DummyFormatBoundaryCharOpen;
            }
        }

        private static ValrefChunkType GetFormatValueEndChunkType(ValueReferenceType type)
        {
            // Closing label, split by type the same way as the opening one.
            switch (type)
            {
                case ValueReferenceType.Email:
                    return ValrefChunkType.EmailFormatBoundaryCharClose;
                case ValueReferenceType.Username:
                    return ValrefChunkType.UsernameFormatBoundaryCharClose;
                case ValueReferenceType.Dn:
                    return ValrefChunkType.DnFormatBoundaryCharClose;
                case ValueReferenceType.Date:
                    return ValrefChunkType.DateFormatBoundaryCharClose;
                default:
                    return ValrefChunkType.DummyFormatBoundaryCharClose;
            }
        }

        private static ValrefChunkType GetFormatValueChunkType(ValueReferenceType type)
        {
            // Format text label, split by type the same way as its boundaries.
            switch (type)
            {
                case ValueReferenceType.Email:
                    return ValrefChunkType.EmailFormat;
                case ValueReferenceType.Username:
                    return ValrefChunkType.UsernameFormat;
                case ValueReferenceType.Dn:
                    return ValrefChunkType.DnFormat;
                case ValueReferenceType.Date:
                    return ValrefChunkType.DateFormat;
                default:
                    return ValrefChunkType.DummyFormat;
            }
        }
    }
    

    /// <summary>
    /// Collects an escaped boundary pair: a Text character in WaitPropertyName state, followed by a
    /// Text character in Text state.
    /// </summary>
    private class BuilderValrefEscapedChar : BuilderBase
    {
        #region Data

        private char? firstChar;
        private char? secondChar;
        #endregion

        public override bool TryAdd(ChunkData chunk)
        {
            // Each slot is filled only once. After both are set, every character is refused, so
            // Handle moves on.
            if (!firstChar.HasValue
                && chunk.Type == ValueReferenceChunkType.Text
                && chunk.State == ValueReferenceParserState.WaitPropertyName)
            {
                firstChar = chunk.Char;
                return true;
            }

            if (!secondChar.HasValue
                && chunk.Type == ValueReferenceChunkType.Text
                && chunk.State == ValueReferenceParserState.Text)
            {
                secondChar = chunk.Char;
                return true;
            }

            return false;
        }

        public override object? GetChunk()
        {
            // Only a complete pair is emitted, as a two-element array. A first character with no
            // matching second yields null and is dropped from the output.
            if (firstChar.HasValue && secondChar.HasValue)
            {
                return new ValrefChunkDto[]
                {
                    new ValrefChunkDto
                    {
                        Text = $"{firstChar.Value}",
                        Type = ValrefChunkType.EscapedBoundaryCharOpen
                    },
                    new ValrefChunkDto
                    {
                        Text = $"{secondChar.Value}",
                        Type = ValrefChunkType.EscapedBoundaryCharClose
                    },
                };
            }

            return null;
        }
    }


    /// <summary>
    /// Collects a run of consecutive characters that share one parser chunk type, and optionally
    /// one parser state, into a single ValrefChunkDto with a fixed display type and invalid flag.
    /// </summary>
    private class BuilderValrefPlain : BuilderBase
    {
        #region Data
        
        private readonly ValrefChunkType resultChunkType;
        private readonly ValueReferenceChunkType inputChunkType;
        /// <summary>
        /// Null means characters of the input type are accepted in any parser state.
        /// </summary>
        private readonly ValueReferenceParserState? inputParserState;
        private readonly bool invalid;
        private readonly StringBuilder text = new StringBuilder();
        #endregion

        #region Constructor

        public BuilderValrefPlain(
            ValrefChunkType resultChunkType,
            ValueReferenceChunkType inputChunkType,
            ValueReferenceParserState? inputParserState = null,
            bool invalid = false)
        {
            this.resultChunkType = resultChunkType;
            this.inputChunkType = inputChunkType;
            this.inputParserState = inputParserState;
            this.invalid = invalid;
        }
        #endregion

        public override object GetChunk()
        {

            // Always returns a piece, even when the text is empty, so BuilderValref appends one
            // whenever it flushes this builder.
            return new ValrefChunkDto
            {
                Text = text.ToString(),
                Type = resultChunkType,
                Invalid = invalid
            };
        }

        public override bool TryAdd(ChunkData chunk)
        {
            // A change of chunk type, or of state when one is fixed, ends the run, so
            // BuilderValref flushes this piece and picks a new builder.
            if (chunk.Type != inputChunkType)
            {
                return false;
            }

            if (inputParserState != null && chunk.State != inputParserState)
            {
                return false;
            }

            text.Append(chunk.Char);
            return true;
        }
    }
}
