using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Provides the static methods for retrieving collection capacity.
	/// </summary>
	public static class CollectionExtensions
	{
		/// <summary>
		/// Determines whether the specified string is empty.
		/// </summary>
		/// <param name="value">
		/// The value which is tested.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the specified string is not <see langword="null"/>
		/// and has no characters, otherwise <see langword="false"/>.
		/// </returns>
		public static bool IsEmpty(this string value)
		{
			// A null string is not treated as empty here; use IsNullOrEmpty for that.
			if (value == null)
			{
				return false;
			}

			return value.Length == 0;
		}

		/// <summary>
		/// Determines whether the specified string is empty or <see langword="null"/>.
		/// </summary>
		/// <param name="value">
		/// The value which is tested.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the specified string is <see langword="null" />
		/// or it is <see cref="IsEmpty"/>, otherwise <see langword="false"/>.
		/// </returns>
		public static bool IsNullOrEmpty(this string value)
		{
			return String.IsNullOrEmpty(value);
		}

		/// <summary>
		/// Determines whether the specified collection is empty or <see langword="null"/>.
		/// </summary>
		/// <param name="enumerable">
		/// An enumerable object which is tested.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the specified collection is <see langword="null" />
		/// or has no items, otherwise <see langword="false"/>.
		/// </returns>
		public static bool IsNullOrEmpty(this IEnumerable enumerable)
		{
			if (enumerable == null)
			{
				return true;
			}

			// Collections report their count directly, avoiding enumeration.
			var collection = enumerable as ICollection;
			if (collection != null)
			{
				return IsNullOrEmpty(collection);
			}

			bool hasItems = false;
			// Make the default empty with no items.
			foreach (var item in enumerable)
			{
				hasItems = true;
				break;
			}

			return !hasItems;
		}

		/// <summary>
		/// Determines whether the specified collection is empty or <see langword="null"/>.
		/// </summary>
		/// <param name="collection">
		/// A collection which is tested.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the specified collection is <see langword="null" />
		/// or has no items, otherwise <see langword="false"/>.
		/// </returns>
		public static bool IsNullOrEmpty(this ICollection collection)
		{
			return (collection == null) || (collection.Count == 0);
		}

		/// <summary>
		/// Checks the first item in the list. If the list does not contain any item,
		/// returns the default value for the type T.
		/// </summary>
		/// <param name="collection">The list.</param>
		/// <returns>First item in the list or the default value.</returns>
		public static T FirstOrDefault<T>(this IList<T> collection)
		{
			// A null list returns the default value instead of throwing.
			if (collection.IsNullOrEmpty())
			{
				return default(T);
			}

			return collection[0];
		}

		/// <summary>
		/// Checks the last item in the list. If the list does not contain any item,
		/// returns the default value for the type T.
		/// </summary>
		/// <param name="collection">The list.</param>
		/// <returns>Last item in the list or the default value.</returns>
		public static T LastOrDefault<T>(this IList<T> collection)
		{
			if (collection.IsNullOrEmpty())
			{
				return default(T);
			}

			return collection[collection.Count - 1];
		}

		/// <summary>
		/// Returns collection of members that suits given predicate
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <param name="predicate">The predicate.</param>
		/// <returns>Collection of members that suits given predicate.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> or <paramref name="predicate"/>
		/// is <see langword="null"/>.
		/// </exception>
		public static List<T> Filter<T>(this IList<T> collection, Func<T, bool> predicate)
		{
			// The list is walked by index, so the predicate sees items in list order and the
			// result keeps that order.
			ExceptionHelper.ThrowIfNull(collection, "collection");
			ExceptionHelper.ThrowIfNull(predicate, "predicate");

			var result = new List<T>();

			for (int i = 0; i < collection.Count; i++)
			{
				T item = collection[i];
				if (predicate(item))
				{
					result.Add(item);
				}
			}

			return result;
		}

		/// <overloads>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </overloads>
		/// <summary>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <param name="collection">
		/// A sequence in which to locate a value.
		/// </param>
		/// <param name="item">
		/// An object to locate in the <paramref name="collection"/> sequence.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in the sequence; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> is <see langword="null"/>.
		/// </exception>
		public static bool IsContains<T>(this IEnumerable<T> collection, T item)
		{
			return IsContains(collection, item, EqualityComparer<T>.Default);
		}
		/// <summary>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <param name="collection">
		/// A sequence in which to locate a value.
		/// </param>
		/// <param name="item">
		/// An object to locate in the <paramref name="collection"/> sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// An <see cref="IEqualityComparer&lt;T>"/>
		/// to compare values.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in the sequence; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> or <paramref name="equalityComparer"/> is <see langword="null"/>.
		/// </exception>
		public static bool IsContains<T>(this IEnumerable<T> collection, T item, IEqualityComparer<T> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			// Passing the comparer's Equals method routes to the delegate overload, which does the
			// null checks on the collection.
			return IsContains<T>(collection, item, equalityComparer.Equals);
		}
		/// <summary>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <param name="collection">
		/// A sequence in which to locate a value.
		/// </param>
		/// <param name="item">
		/// An object to locate in the <paramref name="collection"/> sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// A delegate to compare values.
		/// The first and second parameters are objects to compare,
		/// the function returns <see langword="true"/> if the both are equal.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in the sequence; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> or <paramref name="equalityComparer"/> is <see langword="null"/>.
		/// </exception>
		public static bool IsContains<T>(this IEnumerable<T> collection, T item, Func<T, T, bool> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(collection, "collection");
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			// Lists are scanned by index instead of through an enumerator.
			IList<T> list = collection as IList<T>;
			if (list != null)
			{
				return IsContains(list, item, equalityComparer);
			}

			foreach (T i in collection)
			{
				// The sequence item is passed first and the searched item second, which matters
				// for an asymmetric delegate.
				if (equalityComparer(i, item))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <param name="collection">
		/// A sequence in which to locate a value.
		/// </param>
		/// <param name="item">
		/// An object to locate in the <paramref name="collection"/> sequence.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in the sequence; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> is <see langword="null"/>.
		/// </exception>
		public static bool IsContains<T>(this IList<T> collection, T item)
		{
			return IsContains(collection, item, EqualityComparer<T>.Default);
		}
		/// <summary>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <param name="collection">
		/// A sequence in which to locate a value.
		/// </param>
		/// <param name="item">
		/// An object to locate in the <paramref name="collection"/> sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// An <see cref="IEqualityComparer&lt;T>"/>
		/// to compare values.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in the sequence; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> or <paramref name="equalityComparer"/> is <see langword="null"/>.
		/// </exception>
		public static bool IsContains<T>(this IList<T> collection, T item, IEqualityComparer<T> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			// The delegate overload checks the list for null.
			return IsContains(collection, item, equalityComparer.Equals);
		}
		/// <summary>
		/// Determines whether a sequence contains a specified element
		/// by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <param name="collection">
		/// A sequence in which to locate a value.
		/// </param>
		/// <param name="item">
		/// An object to locate in the <paramref name="collection"/> sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// A delegate to compare values.
		/// The first and second parameters are objects to compare,
		/// the function returns <see langword="true"/> if the both are equal.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in the sequence; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> or <paramref name="equalityComparer"/> is <see langword="null"/>.
		/// </exception>
		public static bool IsContains<T>(this IList<T> collection, T item, Func<T, T, bool> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(collection, "collection");
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			for (int i = 0; i < collection.Count; i++)
			{
				if (equalityComparer(collection[i], item))
				{
					return true;
				}
			}

			return false;
		}

		/// <overloads>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </overloads>
		/// <summary>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="first">
		/// An <see cref="IEnumerable&lt;T>"/>
		/// to compare to <paramref name="second"/>.
		/// </param>
		/// <param name="second">
		/// An <see cref="IEnumerable&lt;T>"/>
		/// to compare to the first sequence.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the two source sequences are of equal length and
		/// their corresponding elements are equal according to the default equality comparer for their type; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="first"/> or <paramref name="second"/> is <see langword="null"/>.
		/// </exception>
		public static bool SequenceEquals<T>(this IEnumerable<T> first, IEnumerable<T> second)
			where T : IEquatable<T>
		{
			// The IEquatable constraint only narrows which types use this shortcut; the comparison
			// goes through the default comparer.
			return SequenceEquals(first, second, EqualityComparer<T>.Default);
		}
		/// <summary>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="first">
		/// An <see cref="IEnumerable&lt;T>"/>
		/// to compare to <paramref name="second"/>.
		/// </param>
		/// <param name="second">
		/// An <see cref="IEnumerable&lt;T>"/>
		/// to compare to the first sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// A <see cref="IEqualityComparer&lt;T>"/>
		/// to compare values.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the two source sequences are of equal length and
		/// their corresponding elements are equal according to the default equality comparer for their type; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="first"/> or <paramref name="second"/> is <see langword="null"/>.
		/// </exception>
		public static bool SequenceEquals<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			return SequenceEquals(first, second, equalityComparer.Equals);
		}
		/// <summary>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="first">
		/// An <see cref="IEnumerable&lt;T>"/>
		/// to compare to <paramref name="second"/>.
		/// </param>
		/// <param name="second">
		/// An <see cref="IEnumerable&lt;T>"/>
		/// to compare to the first sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// A function to compare values.
		/// The first -> second function returns <see langword="true"/> if the both are equal.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the two source sequences are of equal length and
		/// their corresponding elements are equal according to the default equality comparer for their type; otherwise, <see langword="false"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="first"/> or <paramref name="second"/> is <see langword="null"/>.
		/// </exception>
		public static bool SequenceEquals<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			// Reference equality also makes two nulls equal, so null input is not rejected despite
			// the documented exception.
			if (ReferenceEquals(first, second))
			{
				return true;
			}

			if (first == null || second == null)
			{
				return false;
			}

			IList<T> firstList = first as IList<T>;
			IList<T> secondList;

			// Two lists go to the indexed overload, which compares counts first.
			if (firstList != null)
			{
				secondList = second as IList<T>;
				if (secondList != null)
				{
					return SequenceEquals(firstList, secondList, equalityComparer);
				}
			}

			ICollection<T> firstCollection = first as ICollection<T>;
			ICollection<T> secondCollection;

			if (firstCollection != null)
			{
				secondCollection = second as ICollection<T>;
				// Differing counts end the check early; when only one argument is a collection,
				// the enumeration below decides.
				if (secondCollection != null && firstCollection.Count != secondCollection.Count)
				{
					return false;
				}
			}

			using (IEnumerator<T> enum1 = first.GetEnumerator())
			using (IEnumerator<T> enum2 = second.GetEnumerator())
			{
				for (; ; )
				{
					bool has1 = enum1.MoveNext();
					bool has2 = enum2.MoveNext();
					// Both ending together means every item matched.
					if (!has1 && !has2)
					{
						break;
					}
					else if (has1 != has2)
					{
						// One enum doesn't have item and other does.
						return false;
					}

					var item1 = enum1.Current;
					var item2 = enum2.Current;

					if (!equalityComparer(item1, item2))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <overloads>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> equality comparison.
		/// </overloads>
		/// <summary>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="first">
		/// An <see cref="IList&lt;T>"/>
		/// to compare to <paramref name="second"/>.
		/// </param>
		/// <param name="second">
		/// An <see cref="IList&lt;T>"/>
		/// to compare to the first sequence.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the two source sequences are equal; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool SequenceEquals<T>(this IList<T> first, IList<T> second)
			where T : IEquatable<T>
		{
			return SequenceEquals(first, second, EqualityComparer<T>.Default);
		}
		/// <summary>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="first">
		/// An <see cref="IList&lt;T>"/>
		/// to compare to <paramref name="second"/>.
		/// </param>
		/// <param name="second">
		/// An <see cref="IList&lt;T>"/>
		/// to compare to the first sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// A <see cref="IEqualityComparer&lt;T>"/>
		/// to compare values.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the two source sequences are equal; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool SequenceEquals<T>(this IList<T> first, IList<T> second, IEqualityComparer<T> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			return SequenceEquals(first, second, equalityComparer.Equals);
		}
		/// <summary>
		/// Determines whether two sequences are equal
		/// by comparing the elements by using the default <see cref="IEqualityComparer&lt;T>"/> or a given <see cref="IEqualityComparer&lt;T>"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="first">
		/// An <see cref="IList&lt;T>"/>
		/// to compare to <paramref name="second"/>.
		/// </param>
		/// <param name="second">
		/// An <see cref="IList&lt;T>"/>
		/// to compare to the first sequence.
		/// </param>
		/// <param name="equalityComparer">
		/// A function to compare values.
		/// The first -> second function returns <see langword="true"/> if the both are equal.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the two source sequences are equal; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool SequenceEquals<T>(this IList<T> first, IList<T> second, Func<T, T, bool> equalityComparer)
		{
			ExceptionHelper.ThrowIfNull(equalityComparer, "equalityComparer");

			if (ReferenceEquals(first, second))
			{
				return true;
			}

			if (first == null || second == null)
			{
				return false;
			}

			// The counts must match before indexing, or the shorter list would be read past its
			// end.
			if (first.Count != second.Count)
			{
				return false;
			}

			for (int i = 0; i < first.Count; i++)
			{
				T item1 = first[i];
				T item2 = second[i];
				if (!equalityComparer(item1, item2))
				{
					return false;
				}
			}

			return true;
		}

		/// <overloads>
		/// Concatenates the members of a collection, using the specified separator between each member.
		/// </overloads>
		/// <summary>
		/// Concatenates the members of a collection, using the specified separator between each member.
		/// </summary>
		/// <param name="collection">
		/// A collection that contains the elements to concatenate.    
		/// </param>
		/// <param name="separator">
		/// The string to use as a separator. 
		/// <paramref name="separator"/> is included in the returned string only if
		/// <paramref name="collection"/> has more than one element.
		/// </param>
		/// <returns>
		/// A string that consists of the members of <paramref name="collection"/>
		/// delimited by the <paramref name="separator"/> string.
		/// If values is an empty array, the method returns <see cref="String.Empty"/>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> is <see langword="null"/>.
		/// </exception>
		public static string Join(this IList<string> collection, string separator, bool addAndBeforeLastElement = false)
		{
			string lastSeparator = null;
			if (addAndBeforeLastElement)
			{
				// The word placed before the last element comes from the current localization
				// context, padded with spaces.
				LocalizationContext localization = LocalizationContext.Current;
				// With a list of three items and a separator of ", ", this gives "a, b and c" in
				// English; the word is localized.
				lastSeparator = " " + localization.GetString(InjectableResourceId.And) + " ";
			}

			// Without the flag, lastSeparator stays null and the plain separator is used
			// throughout.
			return Join(collection, separator, lastSeparator, null, null);
		}
		/// <summary>
		/// Concatenates the members of a collection, using the specified separator between each member.
		/// </summary>
		/// <param name="collection">
		/// A collection that contains the elements to concatenate.    
		/// </param>
		/// <param name="separator">
		/// The string to use as a separator. <paramref name="separator"/> is included in the
		/// returned string only if <paramref name="collection"/> has more than one element.
		/// </param>
		/// <param name="lastSeparator">
		/// The string to use as a separator before the last one element
		/// or <see langword="null"/> to make last one just <paramref name="separator"/> usage.
		/// <paramref name="lastSeparator"/> is included in the returned string only if
		/// <paramref name="collection"/> has more than one element.
		/// </param>
		/// <param name="beforeFirstElement">
		/// A string to prepend before the output or <see langword="null"/> not to add anything.
		/// </param>
		/// <param name="afterLastElement">
		/// A string to append after the output or <see langword="null"/> not to add anything.
		/// </param>
		/// <returns>
		/// A string that consists of the members of <paramref name="collection"/>
		/// delimited by the <paramref name="separator"/> string and <paramref name="lastSeparator"/> before the last one.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="collection"/> or <paramref name="separator"/> is <see langword="null"/>.
		/// </exception>
		public static string Join(this IList<string> collection, string separator, string lastSeparator, string beforeFirstElement, string afterLastElement)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}
			if (separator == null)
			{ // Being so, LastSeparator doesn't has a sense.
				throw new ArgumentNullException("separator");
			}

			StringBuilder res = new StringBuilder();

			if (beforeFirstElement != null)
			{
				res.Append(beforeFirstElement);
			}

			// A single item gets no separator, and an empty list yields just the prefix and
			// suffix, if any.
			for (int i = 0; i < collection.Count; i++)
			{
				string item = collection[i];
				if (i != 0)
				{
					// Only the gap before the final item uses lastSeparator; with two items, "a"
					// and "b", that is the only gap.
					if (i != collection.Count - 1)
					{
						res.Append(separator);
					}
					else
					{
						if (lastSeparator != null)
						{
							res.Append(lastSeparator);
						}
						else
						{
							res.Append(separator);
						}
					}
				}
				// Null items append nothing, so they leave their separators behind without text.
				res.Append(item);
			}

			if (afterLastElement != null)
			{
				res.Append(afterLastElement);
			}

			return res.ToString();
		}
	}
}
