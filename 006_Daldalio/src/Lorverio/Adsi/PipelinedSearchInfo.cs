/*
 * Keeps a sorted list of integer indexes marked invisible in a result sequence and converts
 * positions between the raw sequence and the sequence with those indexes removed. Every public
 * method locks the instance; the protected helpers FindFloorOf and IsFloorOf read the list without
 * locking and rely on running under that lock. FindFloorOf is the shared primitive: it returns the
 * list position of the largest stored index strictly below a value, so that position plus one
 * counts the hidden indexes below it.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Lorverio.Adsi
{
   internal class PipelinedSearchInfo
   {
      public PipelinedSearchInfo()
      {
         invisibleItems = new List<int>();
      }


      public void AddInvisibleElements(ICollection<int> indexes, int startIndex, int endIndex)
      {
         if ( indexes == null ) {
            throw new ArgumentNullException( "indexes" );
         }

         lock ( this ) {
            // найти ближайший нижний индекс  известному к endIndex, сузить по нему диапазон 
            int floorIndex = FindFloorOf( endIndex );
            // Stored entries in [startIndex, endIndex) are dropped before the new ones are merged.
            // Example: list [2,5,7,9], startIndex 5, endIndex 9: the floor of 9 is position 2
            // (value 7), the walk counts 7 and 5 and stops at 2, RemoveRange(1, 2) leaves [2,9],
            // and adding {6,8} gives [2,6,8,9].
            if ( floorIndex != UnknownIndex ) {
               int offsetRangeDelete = 0;
               for ( int i = floorIndex; i >= 0; i-- ) {
                  if ( invisibleItems[i] < startIndex ) {
                     break;
                  }
                  offsetRangeDelete++;
               }

               if ( offsetRangeDelete > 0 ) {
                  invisibleItems.RemoveRange( floorIndex - offsetRangeDelete + 1, offsetRangeDelete );
               }
            }

            List<int> toAdd = new List<int>();
            foreach ( int indexInvisible in indexes ) {
               // BinarySearch needs the sorted order that the Sort below restores after each
               // merge; the check is against the list as it was before this batch, so a value
               // repeated inside indexes is added once per occurrence.
               if ( invisibleItems.BinarySearch( indexInvisible ) < 0 ) {
                  toAdd.Add( indexInvisible );
               }
            }

            if ( toAdd.Count > 0 ) {
               invisibleItems.AddRange( toAdd );
               invisibleItems.Sort();
            }
         }
      }


      public int GetCountInvisibleElements()
      {
         lock ( this ) {
            return invisibleItems.Count;            
         }
      }

      public int GetCountInvisibleElement(int start, int end)
      {
         lock ( this ) {
            int indexToEnd = FindFloorOf( end );
            if ( indexToEnd == UnknownIndex ) {
               return 0;
            }

            // When both floors exist the result counts stored indexes in [start, end): with
            // [2,6,8,9], start 5 and end 9 give positions 0 and 2, so 2, counting 6 and 8. With no
            // floor for start, every stored index below end counts.
            int indexToStart = FindFloorOf( start );
            if ( indexToStart == UnknownIndex ) {
               return indexToEnd + 1;
            }

            return indexToEnd - indexToStart; 
         }
      }

      /// <summary>
      /// Возвращает индекс без учета скрытых элементов.
      /// </summary>
      /// <param name="index">Индекс.</param>
      /// <returns>Индекс.</returns>
      public int UncorrectIndex(int index)
      {
         lock ( this ) {
            int countLessIndex = FindFloorOf( index );
            if ( countLessIndex == UnknownIndex ) {
               return index;
            }

            // Subtracts the number of hidden indexes below index and clamps at FirstElementIndex:
            // with [2,6,8,9], index 7 has floor position 1, so 7 - 2 = 5.
            int uncorrectIndex = index - (countLessIndex + 1);
            if ( uncorrectIndex < FirstElementIndex ) {
               uncorrectIndex = FirstElementIndex;
            }
            return uncorrectIndex;
         }
      }

      /// <summary>
      /// Возвращает индекс с учетом скрытых элементов.
      /// </summary>
      /// <param name="index">Индекс.</param>
      /// <returns>Индекс.</returns>
      public int CorrectIndex(int index)
      {
         lock ( this ) {
            int countLessIndex = FindFloorOf( index );
            if ( countLessIndex == UnknownIndex ) {
               return index;
            }

            int countSearch = countLessIndex + 1; 
            int indexContainerInvisible = countLessIndex + 1;
            int indexSearch = index;
            // Walks forward from index, using up one of the hidden-below count at each visible
            // position and skipping positions that are themselves hidden. With [2,6,8,9] and index
            // 7: count 2, 7 is visible (count 1), 8 and 9 are hidden, 10 is visible (count 0), and
            // 11 is returned; UncorrectIndex(11) gives 11 - 4 = 7.
            while ( countSearch > 0 ) {

               if ( indexContainerInvisible < InvisibleItems.Count && InvisibleItems[indexContainerInvisible] == indexSearch ) {
                  indexContainerInvisible++; 
               } else {
                  countSearch--;
               }

               indexSearch++;
            } // while

            return indexSearch;
         }
      }


      protected List<int> InvisibleItems
      {
         get { return invisibleItems; }
      }
      
      protected int FindFloorOf(int value)
      {
         if ( invisibleItems.Count == 0 ) {
            return UnknownIndex;
         }

         if ( invisibleItems[0] >= value ) {
            return UnknownIndex;
         }

         int leftIndex = invisibleItems.Count - 1;
         int rightIndex = 0;
         
         // The only result other than UnknownIndex is a position that passes IsFloorOf, so a
         // returned position holds a value below the argument, and the next stored value, if any,
         // is at or above it.
         while ( true ) {
            
            if ( IsFloorOf( leftIndex, value ) ) {
               return leftIndex;                           
            }

            int middleIndex;
            if ( leftIndex < rightIndex ) {
               middleIndex = leftIndex + (rightIndex - leftIndex) / 2;
            } else {
               middleIndex = rightIndex + (leftIndex - rightIndex) / 2;
            }

            if ( middleIndex == leftIndex ) {
               return UnknownIndex;
            }

            if ( invisibleItems[middleIndex] >= value ) {
               rightIndex = Math.Min( rightIndex, leftIndex );
            } else {
               rightIndex = Math.Max( rightIndex, leftIndex );
            }
            leftIndex = middleIndex;
         }
      }

      protected bool IsFloorOf(int index, int value)
      {
         if ( index < 0 || index >= invisibleItems.Count  ) {
            return false;
         }

         if ( invisibleItems[index] >= value ) {
            return false;
         }

         if ( index == invisibleItems.Count - 1 ) {
            return true;
         }

         return invisibleItems[index + 1] >= value; 
      }

      public const int FirstElementIndex = 1;
      protected const int UnknownIndex = -1;
      
      private List<int> invisibleItems;
   }
}
