using System;
using System.Collections.Generic;

namespace Numerics
{
 /// <summary>
 /// Extensibility class for sorting operations.
 /// </summary>
 public static class SortingExtension
 {
  /// <summary>
  /// Sorts an array in ascending or descending order.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="Ascending">Determines whether the array should be sorted in ascending or 
  /// descending order.</param>
  public static void Sort<T>(this T[] Arr, bool Ascending)
  {
   // A null array is ignored, but the overloads below dereference Arr without checking for null.
   if (Arr == null) return;
   // The sign of the count carries the direction, and the full length sorts every element.
   if (Ascending) Sort(Arr, Arr.Length);
   else Sort(Arr, -Arr.Length);
  }

  /// <summary>
  /// Sorts an array.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="NumOfElementsToSort">Defines the number of elements to be sorted. 
  /// "NumOfElementsToSort" must be non-zero and less or equal to the length of the "Arr".
  /// If the absolute value of "NumOfElementsToSort" is less then "Arr.Length" then only the biggest or the smallest 
  /// "|NumOfElementsToSort|" elements will be sorted.
  /// If "NumOfElementsToSort" is positive the array will be sorted in ascending order
  /// otherwise the array will be sorted in descending order.</param>
  public static void Sort<T>(this T[] Arr, int NumOfElementsToSort)
  {
   //**********************************
   // The default comparer uses IComparable where the type has it, and orders null first.
   Sort(Arr, NumOfElementsToSort, Comparer<T>.Default.Compare);

  }

  /// <summary>
  /// Sorts an array using a given method for comparing the array's elements.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="NumOfElementsToSort">Defines the number of elements to be sorted. 
  /// "NumOfElementsToSort" must be non-zero and less or equal to the length of the "Arr".
  /// If the absolute value of "NumOfElementsToSort" is less then "Arr.Length" then only the biggest or the smallest 
  /// "|NumOfElementsToSort|" elements will be sorted.
  /// If "NumOfElementsToSort" is positive the array will be sorted in ascending order
  /// otherwise the array will be sorted in descending order.</param>
  /// <param name="Compare">Method with the siganture: "int Compare(T t1, T t2)", where "t1" and "t2" are elements 
  /// of the array "Arr" and the return value is:
  /// 1 if "t1" goes after "t2",
  /// 0 if "t1 == t2",
  /// -1 if "t1" goes before "t2".</param>
  public static void Sort<T>(this T[] Arr, int NumOfElementsToSort, Func<T, T, int> Compare)
  {
   // Sorts the whole array. Arr must be non-null here.
   Sort(Arr, 0, Arr.Length, NumOfElementsToSort, Compare);
  }

  /// <summary>
  /// Sorts an array using a given method for comparing the array's elements.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="StartIndex">The position of the first element to be considered for sorting.</param>
  /// <param name="NumOfElements">The number of elements that should be considered for sorting.</param> 
  /// <param name="NumOfElementsToSort">Defines the number of elements to be sorted. 
  /// "NumOfElementsToSort" must be non-zero and less or equal to the length of the "Arr".
  /// If the absolute value of "NumOfElementsToSort" is less then "Arr.Length" then only the biggest or the smallest 
  /// "|NumOfElementsToSort|" elements will be sorted.
  /// If "NumOfElementsToSort" is positive the array will be sorted in ascending order
  /// otherwise the array will be sorted in descending order.</param>
  /// <param name="Compare">Method with the siganture: "int Compare(T t1, T t2)", where "t1" and "t2" are elements 
  /// of the array "Arr" and the return value is:
  /// 1 if "t1" goes after "t2",
  /// 0 if "t1 == t2",
  /// -1 if "t1" goes before "t2".</param>
  public static void Sort<T>(this T[] Arr, int StartIndex, int NumOfElements, int NumOfElementsToSort,  Func<T,T, int> Compare)
  {
   // Maps index-based swaps onto the array, so the shared heap routine never touches Arr directly.
   Action<int,int> Swap = (i, j) =>
    {
     T val = Arr[i];
     Arr[i] = Arr[j];
     Arr[j] = val; 
    };

   Func<int, int, int> Compar = (i, j) => Compare(Arr[i], Arr[j]); 
  
   Sort(Swap, Compar, StartIndex, NumOfElements, NumOfElementsToSort);
  }

  /// <summary>
  /// Sorts an array of elements defined implicitly by given methods.
  /// </summary>
  /// <param name="Swap">Swaps two elements defined by the indeces.</param>
  /// <param name="Compare">Compares two elements defined by the indeces.</param>
  /// <param name="StartIndex">The position of the first element to be considered for sorting.</param>
  /// <param name="NumOfElements">The number of elements that should be considered for sorting.</param>  
  /// <param name="NumOfElementsToSort">Defines the number of elements to be sorted. 
  /// "NumOfElementsToSort" must be non-zero and less or equal to the length of the "Arr".
  /// If the absolute value of "NumOfElementsToSort" is less then "Arr.Length" then only the biggest or the smallest 
  /// "|NumOfElementsToSort|" elements will be sorted.
  /// If "NumOfElementsToSort" is positive the array will be sorted in ascending order
  /// otherwise the array will be sorted in descending order.</param>
  public static void Sort(Action<int, int> Swap, Func<int, int, int> Compare, int StartIndex, int NumOfElements, int NumOfElementsToSort)
  {
   //**************************
   // checking input
   if (NumOfElements < 2) return;
   // There is no upper bound check here because the Swap and Compare callbacks own the storage. A
   // range past the end only fails inside those callbacks.
   if (StartIndex < 0) throw new Exception("HeapSortExtension.Sort: StartIndex = " + StartIndex + " must be non-negative.");

   bool MakeReversByTheEnd = false;
   Func<int, int, int> Comp = Compare;

   // A negative count means descending order. The count is made positive, the range is sorted
   // ascending, and the range is reversed at the end.
   if (NumOfElementsToSort < 0)
   {
    NumOfElementsToSort = -NumOfElementsToSort;
    MakeReversByTheEnd = true;
   }

   int n = NumOfElements;

   // I. Algorithm
   Action<int> CreateHeap = v =>
    {
     // set children aka chlidren of i
     int i = 2 * v + 1;

     // Sift-down over a max-heap held in the first n slots of the range. The children of v are
     // 2v+1 and 2v+2, and n shrinks as sorted elements are taken off the heap.
     while (i < n)
     {
      // find the bigger children
      if (i + 1 < n)
      if (Comp(i + 1 + StartIndex, i + StartIndex) > 0) i++;

      // if parent not smallest then swap to make better heap
      if (Comp(v + StartIndex, i + StartIndex) < 0)
      {
       // swap
       Swap(v + StartIndex, i + StartIndex); //v + StartIndex position and i + StartIndex corespond to i and j.

       // jump one level in the hierarchy (one level below old i)
       v = i;

       // reset children
       i = 2 * v + 1;
      }
      else
       return;
     }

    };


   // Heapify bottom up, starting from the last node that has a child. For n = 10 that is node 4.
   int j = n / 2 - 1;
   while (j >= 0)
   {
    CreateHeap(j);
    j--;
   }

   // Each pass moves the current heap maximum to position n, so after |NumOfElementsToSort| passes
   // the tail of the range holds that many largest elements in ascending order. The front part is
   // left in heap order, not sorted. Example: 10 elements with NumOfElementsToSort = 3 stops when
   // n reaches 7, and only indices 7..9 are final.
   while (n > NumOfElements - NumOfElementsToSort)
   {
    // swap the first element with the last and 
    // reduce the heap
    n--;

    // swap
    Swap(StartIndex, n + StartIndex);

    // make the remaning array a heap
    CreateHeap(0);
   }

   // Mirroring the whole range turns the ascending order into descending order and moves the
   // sorted block to the front. With a partial sort the largest values therefore end up first,
   // in descending order.
   if (MakeReversByTheEnd)
   for (int i = 0; i < NumOfElements/2; i++)
    Swap(i + StartIndex, NumOfElements - i - 1 + StartIndex);
  }

  /// <summary>
  /// Sorts an array in ascending or descending order.
  /// </summary>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="StartIndex">The position of the first element to be considered for sorting.</param>
  /// <param name="NumOfElements">The number of elements that should be considered for sorting.</param> 
  /// <param name="NumOfElementsToSort">Defines the number of elements to be sorted. 
  /// "NumOfElementsToSort" must be non-zero and less or equal to the length of the "Arr".
  /// If the absolute value of "NumOfElementsToSort" is less then "Arr.Length" then only the biggest or the smallest 
  /// "|NumOfElementsToSort|" elements will be sorted.
  /// If "NumOfElementsToSort" is positive the array will be sorted in ascending order
  /// otherwise the array will be sorted in descending order.</param>
  public static void Sort(this double[] Arr, int StartIndex, int NumOfElements, int NumOfElementsToSort)
  {
   // this algorithm sort the part of the array specified with StartIndex and NumOfElements to be sorted in
   // ascending or descending order depending on the sign of the parameter NumOfElementsToSort.

   //**************************
   // checking arguments
   if (Arr == null || NumOfElements < 2) return;
   if (StartIndex < 0) throw new Exception("HeapSortExtension.Sort: StartIndex = " + StartIndex + " must be non-negative.");
   // Rejects ranges that run past the end of the array before any element is touched.
   if (NumOfElements > Arr.Length - StartIndex)
    throw new Exception("HeapSortExtension.Sort: StartIndex = " + StartIndex + 
    " + NumOfElements = " + NumOfElements + " must be less or equal then the array length Arr.Length = " + Arr.Length +  ".");

   bool MakeReversByTheEnd = false;
   // double.CompareTo orders NaN before every number, so NaN values sort first in ascending order.
   var Comp = (Func<double, double, int>)((d1, d2) => d1.CompareTo(d2));

   if (NumOfElementsToSort < 0)
   {
    NumOfElementsToSort = -NumOfElementsToSort;
    MakeReversByTheEnd = true;
   }

   // Clamps the count to 1..NumOfElements, so an oversized count sorts the whole range and 0 still
   // moves one element. The generic overload has no such clamp, so a count larger than
   // NumOfElements makes the loop bound negative and drives n below zero.
   NumOfElementsToSort = Math.Max(1, Math.Min(NumOfElements, NumOfElementsToSort));
   int n = NumOfElements;

   // This Swap takes offsets relative to StartIndex, unlike the generic overload, where callers
   // pass absolute indices.
   Action<int, int> Swap = (i, j) =>
    {
     double val = Arr[i + StartIndex];
     Arr[i + StartIndex] = Arr[j + StartIndex];
     Arr[j + StartIndex] = val;
    };

   // I. Algorithm
   Action<int> CreateHeap = v =>
   {
    // set children aka chlidren of i
    int i = 2 * v + 1;
    
    while (i < n)
    {
     // find the bigger children
     if (i + 1 < n)
     if (Comp(Arr[i + 1 + StartIndex], Arr[i + StartIndex]) > 0) i++;

     // if parent not smallest then swap to make better heap
     if (Comp(Arr[v + StartIndex], Arr[i + StartIndex]) < 0)
     {
      // swap
      Swap(v,i); //v + StartIndex position and i + StartIndex corespond to i and j.

      // jump one level in the hierarchy (one level below old i)
      v = i;

      // reset children
      i = 2 * v + 1;
     }
     else
      return;
    }

   };

   int j = n/2 - 1;
   while (j >= 0)
   {
    CreateHeap(j);
    j--;
   }

   while (n > NumOfElements - NumOfElementsToSort)
   {
    // swap the first element with the last and 
    // reduce the heap
    n--;

    // swap
    Swap(0,n);

    // make the remaning array a heap
    CreateHeap(0);
   } 

   if (MakeReversByTheEnd)
   for (int i = 0; i<NumOfElements/2; i++)
    Swap(i , NumOfElements - i - 1);
  }


  /// <summary>
  /// Sorts an array using a given method for comparing the array's elements and returns an array of indexes representing the 
  /// sorting indexing relative to the original indexing.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="NumOfElementsToSort">Defines the number of elements to be sorted. 
  /// "NumOfElementsToSort" must be non-zero and less or equal to the length of the "Arr".
  /// If the absolute value of "NumOfElementsToSort" is less then "Arr.Length" then only the biggest or the smallest 
  /// "|NumOfElementsToSort|" elements will be sorted.
  /// If "NumOfElementsToSort" is positive the array will be sorted in ascending order
  /// otherwise the array will be sorted in descending order.</param>
  /// <param name="Compare">Method with the siganture: "int Compare(T t1, T t2)", where "t1" and "t2" are elements 
  /// of the array "Arr" and the return value is:
  /// 1 if "t1" goes after "t2",
  /// 0 if "t1 == t2",
  /// -1 if "t1" goes before "t2".</param>
  /// <returns>Returns sorting index-array.</returns>
  public static int[] SortIndex<T>(this T[] Arr, int NumOfElementsToSort, Func<T, T, int> Compare)
  {
   if (Arr == null) return null;

   // Starts from the identity permutation. Only idx is permuted, and Arr is left unchanged.
   int[] idx = new int[Arr.Length];

   for (int i = 0; i < idx.Length; i++) idx[i] = i;

   Action<int, int> Swap = (i1, i2) =>
    {
     int val = idx[i1];
     idx[i1] = idx[i2];
     idx[i2] = val;
    };

   // Compares through idx, so positions refer to the current order rather than to the original
   // slots.
   Func<int, int, int> Cmpare = (i1, i2) => Compare(Arr[idx[i1]], Arr[idx[i2]]);

   // After this call idx[k] is the original index of the element at sorted position k.
   Sort(Swap, Cmpare, 0, Arr.Length, NumOfElementsToSort);

   return idx;
  }

  /// <summary>
  /// Sorts an array using a given array of indeces and returns the sorted array.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="SortingIndex">Defines the sorting.</param>
  /// <returns>Returns a sorted array.</returns>
  public static T[] SortFromIndex<T>(this T[] Arr, int[] SortingIndex)
  {
   if (Arr == null) return null;
   // A null index returns the input array itself, not a copy.
   if (SortingIndex == null) return Arr;

   T[] tArr = new T[Arr.Length];

   // Only as many leading positions as both arrays share are permuted. Any remaining positions are
   // copied through unchanged.
   int MinLength = Math.Min(SortingIndex.Length, Arr.Length);

   // Gathers values, so the result holds Arr[SortingIndex[i]] at position i, as produced by
   // SortIndex. Example: Arr {5,1,3} with idx {1,2,0} gives {1,3,5}.
   for (int i = 0; i < MinLength; i++)  tArr[i] = Arr[SortingIndex[i]];
   for (int i = MinLength; i < Arr.Length; i++) tArr[i] = Arr[i];

   return tArr;
  }

  /// <summary>
  /// Sorts an array using a given array of indeces and returns the sorted array.
  /// The difference from the method "SortFromIndex" is that the sorting index array is reversed.
  /// </summary>
  /// <typeparam name="T">The type of array the method sorts.</typeparam>
  /// <param name="Arr">The array to be sorted.</param>
  /// <param name="SortingIndex">Defines the sorting.</param>
  /// <returns>Returns a sorted array.</returns>
  public static T[] SortFromIndexRevers<T>(this T[] Arr, int[] SortingIndex)
  {
   if (Arr == null) return null;
   if (SortingIndex == null) return Arr;

   T[] tArr = new T[Arr.Length];

   int MinLength = Math.Min(SortingIndex.Length, Arr.Length);

   // Scatters values, which is the inverse of SortFromIndex. Applied to a sorted array with the
   // same index, it restores the original order.
   for (int i = 0; i < MinLength; i++) tArr[SortingIndex[i]] = Arr[i];
   for (int i = MinLength; i < Arr.Length; i++) tArr[i] = Arr[i];

   return tArr;
  }
 }
}
