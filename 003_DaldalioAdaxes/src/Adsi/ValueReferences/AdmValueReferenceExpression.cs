/*
 * Gives COM callers an editable value-reference expression backed by one
 * LowLevelValueReferenceExpression. ParseExpression parses text and encodes, for each character,
 * its chunk type and parser state as a uint. The insert, update and remove methods first rebuild
 * the current text from the per-character infos. They then splice in or cut out text and reparse
 * it through ParseExpression, so the held expression always matches the last edit. Every method
 * except ParseExpression creates an empty expression first if nothing has been parsed yet.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.ValueReferences;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.ValueReferences
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("DE7D7644-B15D-4E4B-8507-3D0B2D1029CE")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification = "The class is a part of ADSI instances. It cannot be created on its own.")]
    [CLSCompliant(false)]
    public class AdmValueReferenceExpression : IAdmValueReferenceExpression
	{
		/// <summary>
		/// Shared parsed state; it stays null until the first parse or until another method
		/// initializes it empty.
		/// </summary>
		private LowLevelValueReferenceExpression lowLevelExpression;

		public uint[] ParseExpression(string expressionArg)
		{
			if (expressionArg == null)
			{
				throw new ArgumentNullException("expressionArg");
			}

			if (lowLevelExpression == null)
			{
				// The first call constructs the parser, and later calls reparse the same instance.
				lowLevelExpression = new LowLevelValueReferenceExpression(expressionArg);
			}
			else
			{
				lowLevelExpression.ParseExpression(expressionArg);
			}

			LowLevelValueReferenceExpressionCharInfo[] charInfos = lowLevelExpression.GetCharsInfo();
			uint[] retValue = new uint[charInfos.Length];

			for (int i = 0; i < charInfos.Length; i++)
			{
				var curCharInfo = charInfos[i];
				unchecked
				{
					// Chunk type goes in the high 16 bits and parser state in the low 16 bits. For
					// example, chunk type 2 with state 5 gives 0x00020005, which is 131077.
					uint curResult = ((uint)curCharInfo.ChunkType << 16) +
						(uint)curCharInfo.StateMachineState;

					retValue[i] = curResult;
				}
			}

			return retValue;
		}

		/// <summary>
		/// Only items flagged as value references are returned, so the count always equals the
		/// array length.
		/// </summary>
		public void GetValueReferences(out int resultSizeArg, out ValueReferenceInfo[] infoArg)
		{
			EnsureExpressionIsInitialized();
			var charInfos = lowLevelExpression.GetCharsInfo();
			var items = lowLevelExpression.GetItems();

			var resultList = new System.Collections.Generic.List<ValueReferenceInfo>();
			foreach (var item in items)
			{
				if (!item.IsValueReference)
				{
					continue;
				}

				var current = ConvertItemToReferenceInfo(item, charInfos);
				resultList.Add(current);
			}

			resultSizeArg = resultList.Count;
			infoArg = resultList.ToArray();
		}

		public uint[] InsertValueReferenceAt(ref int positionArg, string valueReferenceArg)
		{
			if (valueReferenceArg == null)
			{
				throw new ArgumentNullException("valueReferenceArg");
			}

			EnsureExpressionIsInitialized();
			var charInfos = lowLevelExpression.GetCharsInfo();
			var items = lowLevelExpression.GetItems();
			int startIndex = -1;

			// A negative position is clamped to 0, and a position past the end is clamped to the
			// text length.
			if (positionArg < 0)
			{
				startIndex = 0;
			}
			else if (positionArg > charInfos.Length)
			{
				startIndex = charInfos.Length;
			}
			else
			{
				foreach (var item in items)
				{
					if (positionArg >= item.StartIndex && positionArg < item.StartIndex + item.Length)
					{
						// Inside a value reference but not at its first character, the insertion
						// moves to just after the reference so it is not split. For example, a
						// reference at 4 with length 6 and a position of 7 inserts at 10. In plain
						// text, or at a reference's start, it inserts at the exact position.
						if (positionArg == item.StartIndex || !item.IsValueReference)
						{
							startIndex = positionArg;
						}
						else
						{
							startIndex = item.StartIndex + item.Length;
						}

						break;
					}
				}
			}

			// A position equal to the text length falls in no item, so the insertion goes at the
			// end.
			if (startIndex == -1)
			{
				startIndex = charInfos.Length;
			}

			var sb = new StringBuilder(charInfos.Length + valueReferenceArg.Length);
			foreach (var charInfo in charInfos)
			{
				sb.Append(charInfo.Char);
			}

			sb.Insert(startIndex, valueReferenceArg);

			var retValue = ParseExpression(sb.ToString());
			// Reports back to the caller where the text was actually inserted.
			positionArg = startIndex;
			return retValue;
		}

		public uint[] UpdateValueReferenceAt(int positionArg, string valueReferenceArg)
		{
			if (valueReferenceArg == null)
			{
				throw new ArgumentNullException("valueReferenceArg");
			}

			EnsureExpressionIsInitialized();
			var charInfos = lowLevelExpression.GetCharsInfo();
			var items = lowLevelExpression.GetItems();
			int itemIndex = -1;

			for (int i = 0; i < items.Length; i++)
			{
				var item = items[i];
				// The position must fall inside a value reference. A plain-text item stops the
				// search, and that case or no matching item ends in ArgumentException.
				if (positionArg >= item.StartIndex && positionArg < item.StartIndex + item.Length)
				{
					if (!item.IsValueReference)
					{
						break;
					}
					itemIndex = i;
					break;
				}
			}

			if (itemIndex == -1)
			{
				throw new ArgumentException(AdsiStrings.ErrorNoValueReferencePosition, "positionArg");
			}

			var item2 = items[itemIndex];
			// The capacity is the final length: the old text minus the replaced item plus the new
			// reference.
			var sb = new StringBuilder(charInfos.Length - items[itemIndex].Length + valueReferenceArg.Length);
			for (int i = 0; i < charInfos.Length; i++)
			{
				if (i == item2.StartIndex)
				{
					sb.Append(valueReferenceArg);
					i += item2.Length - 1; // -1 because of ++ in cycle
				}
				else
				{
					sb.Append(charInfos[i].Char);
				}
			}
			return ParseExpression(sb.ToString());
		}

		/// <summary>
		/// indexArg counts value references only, starting from zero. For example, with items
		/// [text, ref, text, ref], index 1 selects items[3].
		/// </summary>
		public uint[] RemoveValueReferenceByIndex(int indexArg)
		{
			EnsureExpressionIsInitialized();
			var charInfos = lowLevelExpression.GetCharsInfo();
			var items = lowLevelExpression.GetItems();
			int currentIndex = 0;
			int itemIndex = -1;


			for (int i = 0; i < items.Length; i++)
			{
				var item = items[i];
				if (!item.IsValueReference)
				{
					continue;
				}

				if (indexArg == currentIndex)
				{
					itemIndex = i;
					break;
				}
				currentIndex++;
			}

			if (itemIndex == -1)
			{
				// A negative index, or one at or beyond the number of references, matches nothing
				// and throws.
				throw new ArgumentOutOfRangeException("indexArg");
			}

			var item2 = items[itemIndex];
			var sb = new StringBuilder(charInfos.Length);
			for (int i = 0; i < charInfos.Length; i++)
			{
				if (i == item2.StartIndex)
				{
					// Skips the whole reference, so none of its characters are copied into the new
					// text.
					i += item2.Length - 1; // -1 because of ++ in cycle
				}
				else
				{
					sb.Append(charInfos[i].Char);
				}
			}
			return ParseExpression(sb.ToString());
		}

		public string GetAsString()
		{
			EnsureExpressionIsInitialized();
			var charInfos = lowLevelExpression.GetCharsInfo();
			var sb = new StringBuilder(charInfos.Length);
			foreach (var charInfo in charInfos)
			{
				sb.Append(charInfo.Char);
			}
			return sb.ToString();
		}

		private void EnsureExpressionIsInitialized()
		{
			if (lowLevelExpression == null)
			{
				lowLevelExpression = new LowLevelValueReferenceExpression(string.Empty);
			}
		}

		/// <summary>
		/// Value receives every character of the item, while PropertyName receives only the
		/// characters in PropertyName chunks.
		/// </summary>
		private static ValueReferenceInfo ConvertItemToReferenceInfo(LowLevelValueReferenceExpressionItem item, LowLevelValueReferenceExpressionCharInfo[] charInfos)
		{
			var retValue = new ValueReferenceInfo
			{
				StartPos = item.StartIndex,
				Valid = item.IsValid,
			};
			var sbValue = new StringBuilder(item.Length);
			var sbPropName = new StringBuilder(item.Length);
			for (int i = 0; i < item.Length; i++)
			{
				var charInfo = charInfos[item.StartIndex + i];
				sbValue.Append(charInfo.Char);
				if (charInfo.ChunkType == ValueReferenceChunkType.PropertyName)
				{
					sbPropName.Append(charInfo.Char);
				}
			}
			retValue.PropertyName = sbPropName.ToString();
			retValue.Value = sbValue.ToString();
			return retValue;
		}
	}
}
