using System;

using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   A collection of <see cref="ObjectClassDefinition"/>s.
  /// </summary>
  public class ObjectClassDefinitionCollection : System.Collections.ObjectModel.KeyedCollection<string, ObjectClassDefinition> {
    /// <summary>
    ///   Removes all elements from the collection.
    /// </summary>
    protected override void ClearItems() {
      // Every path that changes the collection (clear, insert, remove, replace) goes through this
      // check. Once TurnIntoReadOnly has been called, any change throws InvalidOperationException.
      EnsureIsNotReadOnly();
      base.ClearItems();
    }

    /// <summary>
    ///   Insert an element into the collection at the specified index.
    /// </summary>
    /// <param name="index">
    ///   The zero-based index at which value should be inserted.
    /// </param>
    /// <param name="item">
    ///   The object to insert.
    /// </param>
    /// <exception cref="ArgumentOutOfRangeException">
    ///   <para>
    ///     <paramref name="index"/> is less than zero.
    ///   </para>
    ///   <para>- or -</para>
    ///   <para>
    ///     <paramref name="index"/> is greater than
    ///     <see cref="System.Collections.ObjectModel.Collection{T}.Count"/>.
    ///   </para>
    /// </exception>
    protected override void InsertItem(int index, ObjectClassDefinition item) {
      // Add also ends here. A class name that is already present makes the base KeyedCollection
      // throw.
      EnsureIsNotReadOnly();
      base.InsertItem(index, item);
    }

    /// <summary>
    ///   Calculates the key for a specified item.
    ///   The name of the object class will be used for the key.
    /// </summary>
    /// <param name="item">
    ///   The item to calculate the key for.
    /// </param>
    /// <returns>
    ///   The key calculated for the specified item.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    ///   <para>
    ///     The value of <paramref name="item"/> is <c>null</c>.
    ///   </para>
    /// </exception>
    protected override string GetKeyForItem(ObjectClassDefinition item) {
      // The key is the class name, so lookups and Contains(string) work by name.
      if (item == null) {
        throw new ArgumentNullException("item");
      }

      return item.Name;
    }

    /// <summary>
    ///   Removes an element from the collection at the specified index.
    /// </summary>
    /// <param name="index">
    ///   The zero-based index at which value should be removed.
    /// </param>
    /// <exception cref="ArgumentOutOfRangeException">
    ///   <para>
    ///     <paramref name="index"/> is less than zero.
    ///   </para>
    ///   <para>- or -</para>
    ///   <para>
    ///     <paramref name="index"/> is greater than
    ///     <see cref="System.Collections.ObjectModel.Collection{T}.Count"/>.
    ///   </para>
    /// </exception>
    protected override void RemoveItem(int index) {
      EnsureIsNotReadOnly();
      base.RemoveItem(index);
    }

    /// <summary>
    ///   Replaces the element at the specified index.
    /// </summary>
    /// <param name="index">
    ///   The zero-based index at which value should be replaced.
    /// </param>
    /// <param name="item">
    ///   The object to be inserted.
    /// </param>
    /// <exception cref="ArgumentOutOfRangeException">
    ///   <para>
    ///     <paramref name="index"/> is less than zero.
    ///   </para>
    ///   <para>- or -</para>
    ///   <para>
    ///     <paramref name="index"/> is greater than
    ///     <see cref="System.Collections.ObjectModel.Collection{T}.Count"/>.
    ///   </para>
    /// </exception>
    protected override void SetItem(int index, ObjectClassDefinition item) {
      EnsureIsNotReadOnly();
      base.SetItem(index, item);
    }

    /// <summary>
    ///   Ensures that no further changes to the collection are possible.
    /// </summary>
    public void TurnIntoReadOnly() {
      // This cannot be undone: no member sets the flag back to false. The contained definitions
      // themselves can still be changed.
      isReadOnly = true;
    }

    /// <summary>
    ///   Ensures that the collection is not read-only.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    ///   <para>
    ///     An attempt was made to modify the collection.
    ///   </para>
    /// </exception>
    private void EnsureIsNotReadOnly() {
      if (isReadOnly) {
        throw new InvalidOperationException(Strings.ErrorChangeReadOnlyCollection);
      }
    }

    /// <summary>
    ///   Whether changes to the collection are prohibited.
    /// </summary>
    private bool isReadOnly;
  }
}
