/*
 * Addresses multi-dimensional arrays of any rank through integer index tuples. The static helpers
 * turn a tuple into one flat mixed-radix number and back, with dimension 0 varying fastest, and
 * they walk every tuple of a shape, a subset of its dimensions, a box, or a neighbourhood. The
 * three generic containers share one indexer contract behind different storage. One is a jagged
 * block keyed on two chosen dimensions. One is a single flat array. One is a map from flat index
 * to value that holds only assigned cells. Each container saves its fields under numbered keys
 * after a caller-supplied prefix and reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Basics {
	/// <summary>
	/// Orders index tuples first by their element count, so {5} sorts before {0,0}. Tuples of equal
	/// count are then compared element by element from position 0, so {1,2} sorts before {1,3}.
	/// </summary>
	public class ArrayAnyDimensionIndexComparer : IComparer<int[]> { // For sorting
		public int Compare(int[] x, int[] y) {
			int result = x.Length.CompareTo(y.Length);
			if (result != 0) return result;
			for (int i = 0; i < x.Length; i++) {
				result=x[i].CompareTo(y[i]);
				if (result != 0) return result;
			}
			return 0;
		}
	}
	public static class ArrayAnyDimensionExtensions {
		/// <summary>
		/// Builds the flat index with Horner's rule from the last dimension down, so dimension 0 is
		/// the fastest-varying digit. For Length {3,4,5} and index {2,1,3} the result is
		/// (3*4+1)*3+2 = 41. Ranks 0 to 5 are unrolled, and a rank of 0 yields 0.
		/// </summary>
		public static ulong ToIndex(int[] Length, int[] IndexArray) {
			switch (Length.Length) {
				case 0:	return 0UL;
				case 1:	return (ulong)IndexArray[0];
				case 2:	return (ulong)IndexArray[1] * (ulong)Length[0] + (ulong)IndexArray[0];
				case 3:	return ((ulong)IndexArray[2] * (ulong)Length[1] + (ulong)IndexArray[1]) * (ulong)Length[0] + (ulong)IndexArray[0];
				case 4:	return (((ulong)IndexArray[3] * (ulong)Length[2] + (ulong)IndexArray[2]) * (ulong)Length[1] + (ulong)IndexArray[1]) * (ulong)Length[0] + (ulong)IndexArray[0];
				case 5:	return ((((ulong)IndexArray[4] * (ulong)Length[3] + (ulong)IndexArray[3]) * (ulong)Length[2] + (ulong)IndexArray[2]) * (ulong)Length[1] + (ulong)IndexArray[1]) * (ulong)Length[0] + (ulong)IndexArray[0];
			}
			ulong Result = 0UL;
			// The general loop runs over IndexArray's own element count and reads Length at the
			// same positions.
			for (int i = IndexArray.Length - 1; i >= 0; i--) Result = Result*(ulong)Length[i] + (ulong)IndexArray[i];
			return Result;
		}
		/// <summary>
		/// Inverse of ToIndex: each digit is the quotient by that dimension's stride, and the
		/// remainder passes down to the next digit. For Length {3,4,5} and 41, the strides are 3
		/// and 12. 41/12 gives 3 remainder 5, 5/3 gives 1 remainder 2, and the result is {2,1,3}.
		/// </summary>
		public static int[] FromIndex(int[] Length, ulong Index) {
			int[] IndexArray = new int[Length.Length];
			switch (Length.Length) {
				case 0: break;
				case 1:
					IndexArray[0] = (int)Index;
					break;
				case 2: {
						ulong step_1 = (ulong)Length[0];
						IndexArray[0] = (int)(Index % step_1);
						IndexArray[1] = (int)(Index/ step_1);
					}
					break;
				case 3: {
						ulong step_1 = (ulong)Length[0];
						ulong step_2 = step_1 * (ulong)Length[1];
						IndexArray[2] = (int)(Index / step_2); Index -= (ulong)IndexArray[2] * step_2;
						IndexArray[1] = (int)(Index / step_1); Index -= (ulong)IndexArray[1] * step_1;
						IndexArray[0] = (int)Index;
					}
					break;
				case 4: {
						ulong step_1 = (ulong)Length[0];
						ulong step_2 = step_1 * (ulong)Length[1];
						ulong step_3 = step_2 * (ulong)Length[2];
						IndexArray[3] = (int)(Index / step_3); Index -= (ulong)IndexArray[3] * step_3;
						IndexArray[2] = (int)(Index / step_2); Index -= (ulong)IndexArray[2] * step_2;
						IndexArray[1] = (int)(Index / step_1); Index -= (ulong)IndexArray[1] * step_1;
						IndexArray[0] = (int)Index;
					}
					break;
				default: {
						ulong[] Step = new ulong[Length.Length];
						Step[0] = 1UL;
						// Step[i] is the product of all lengths before dimension i, which is the
						// stride of dimension i in the flat index.
						for (int i = 1; i < IndexArray.Length; i++) Step[i] = Step[i - 1] * (ulong)Length[i - 1];
						for (int i = IndexArray.Length - 1; i >= 0; i--) {
							IndexArray[i] = (int)(Index / Step[i]); Index -= (ulong)IndexArray[i] * Step[i];
						}
					}
					break;
			}
			return IndexArray;
		}
		/// <summary>
		/// Product of all lengths, computed in ulong. An empty shape gives 1, and any zero length
		/// gives 0.
		/// </summary>
		public static ulong LengthTotal(this int[] Length) {
			int LengthLength = Length.Length;
			ulong Result = 1UL;
			for (int i = 0; i < LengthLength; i++) Result *= (ulong)Length[i];
			return Result;
		}
		/// <summary>
		/// Product of the lengths of only the listed dimensions, used as the number of steps when a
		/// walk covers just those dimensions.
		/// </summary>
		public static ulong LengthTotal(this int[] Length, params int[] LoopDimension) {
			int LengthLength = Length.Length;
			ulong Result = 1UL;
			for (int i = 0; i < LoopDimension.Length; i++) Result *= (ulong)Length[LoopDimension[i]];
			return Result;
		}
		/// <summary>
		/// Calls Iterator once per index tuple of the shape. The same Indexes array is reused and
		/// overwritten between calls, so a callback that keeps a tuple must copy it.
		/// </summary>
		public static void Iterate(this int[] Length, Action<int[]> Iterator) {
			if (Length == null) return;
			int LengthLength = Length.Length;
			int[] Indexes = new int[LengthLength];
			int j;
			// Ranks 1 to 4 use nested loops with dimension 0 innermost, visiting tuples in
			// flat-index order starting from all zeros.
			switch (LengthLength) {
				case 1:
					for (int x = 0; x < Length[0]; x++) {
						Indexes[0] = x;
						Iterator(Indexes);
					}
					break;
				case 2:
					for (int y = 0; y < Length[1]; y++) {
						Indexes[1] = y;
						for (int x = 0; x < Length[0]; x++) {
							Indexes[0] = x;
							Iterator(Indexes);
						}
					}
					break;
				case 3:
					for (int z = 0; z < Length[2]; z++) {
						Indexes[2] = z;
						for (int y = 0; y < Length[1]; y++) {
							Indexes[1] = y;
							for (int x = 0; x < Length[0]; x++) {
								Indexes[0] = x;
								Iterator(Indexes);
							}
						}
					}
					break;
				case 4:
					for (int w = 0; w < Length[3]; w++) {
						Indexes[3] = w;
						for (int z = 0; z < Length[2]; z++) {
							Indexes[2] = z;
							for (int y = 0; y < Length[1]; y++) {
								Indexes[1] = y;
								for (int x = 0; x < Length[0]; x++) {
									Indexes[0] = x;
									Iterator(Indexes);
								}
							}
						}
					}
					break;
				default:
					ulong Total = Length.LengthTotal();
					// Higher ranks use an odometer: dimension 0 is incremented, and on reaching
					// its length it resets to 0 and carries into the next dimension. The increment
					// happens before each callback, so the first tuple passed is (1,0,…). After
					// Total steps the all-zero tuple comes last through wrap-around.
					for (ulong s=0; s<Total; s++) {
						for (j = 0; j < LengthLength; j++) {
							Indexes[j]++;
							if (Indexes[j] < Length[j]) break;
							else Indexes[j] = 0;
						}
						Iterator(Indexes);
					}
					break;
			}
		}
		/// <summary>
		/// Same walk as the Action overload, but a callback returning true stops the walk at once.
		/// </summary>
		public static void Iterate(this int[] Length, Func<int[], bool> Iterator) {
			if (Length == null) return;
			int LengthLength = Length.Length;
			int[] Indexes = new int[LengthLength];
			int j;
			switch (LengthLength) {
				case 1:
					for (int x = 0; x < Length[0]; x++) {
						Indexes[0] = x;
						if (Iterator(Indexes)) return;
					}
					break;
				case 2:
					for (int y = 0; y < Length[1]; y++) {
						Indexes[1] = y;
						for (int x = 0; x < Length[0]; x++) {
							Indexes[0] = x;
							if (Iterator(Indexes)) return;
						}
					}
					break;
				case 3:
					for (int z = 0; z < Length[2]; z++) {
						Indexes[2] = z;
						for (int y = 0; y < Length[1]; y++) {
							Indexes[1] = y;
							for (int x = 0; x < Length[0]; x++) {
								Indexes[0] = x;
								if (Iterator(Indexes)) return;
							}
						}
					}
					break;
				case 4:
					for (int w = 0; w < Length[3]; w++) {
						Indexes[3] = w;
						for (int z = 0; z < Length[2]; z++) {
							Indexes[2] = z;
							for (int y = 0; y < Length[1]; y++) {
								Indexes[1] = y;
								for (int x = 0; x < Length[0]; x++) {
									Indexes[0] = x;
									if (Iterator(Indexes)) return;
								}
							}
						}
					}
					break;
				default:
					ulong Total = Length.LengthTotal();
					for (ulong s = 0; s < Total; s++) {
						for (j = 0; j < LengthLength; j++) {
							Indexes[j]++;
							if (Indexes[j] < Length[j]) break;
							else Indexes[j] = 0;
						}
						if (Iterator(Indexes)) return;
					}
					break;
			}
		}
		/// <summary>
		/// Walks only the dimensions listed in LoopDimension, holding the others at their
		/// IndexFixed values. The callback can stop the walk by returning true. A null
		/// LoopDimension visits nothing. A filtered list with no entries visits IndexFixed alone.
		/// </summary>
		public static void Iterate(this int[] Length, Func<int[], bool> Iterator, int[] IndexFixed, params int[] LoopDimension) {
			if (Length == null) return;
			int LengthLength = Length.Length;
			if (IndexFixed.LengthSafe() != LengthLength) throw new Exception("ArrayAnyDimensionExtensions.Iterate: Array size mismatch, IndexFixed.Length = " + IndexFixed.LengthSafe() + ", Number of array dimensions = " + LengthLength + ".");
			if (LoopDimension == null) return;
			// Out-of-range dimension numbers are removed here, so the later Length[k] lookups stay
			// in bounds.
			LoopDimension	= LoopDimension.Filter(ix => ix >= 0 && ix < LengthLength);
			if (LoopDimension.IsNullOrEmpty()) {
				Iterator(IndexFixed);
			} else if (LoopDimension.Length == LengthLength) {
				// When the list covers every dimension, IndexFixed plays no part and the full walk
				// is used.
				Iterate(Length, Iterator);
			} else {
				int j;
				int[] Indexes = IndexFixed.CloneSmart();
				ulong Total = Length.LengthTotal(LoopDimension);
				// Odometer over the listed dimensions only, starting from IndexFixed's values in
				// them. It is a cyclic counter with a period of Total, so each combination of the
				// looped dimensions is passed once.
				for (ulong s = 0; s < Total; s++) {
					for (j = 0; j < LoopDimension.Length; j++) {
						int k = LoopDimension[j];
						Indexes[k]++;
						if (Indexes[k] < Length[k]) break;
						else Indexes[k] = 0;
					}
					if (Iterator(Indexes)) return;
				}
			}
		}
		/// <summary>
		/// Walks the inclusive box IndexMin..IndexMax in every dimension, with a callback that can
		/// stop the walk by returning true. The odometer increments before each call and resets a
		/// dimension to its minimum on passing its maximum, so IndexMin itself is passed last.
		/// </summary>
		public static void IterateRange(this int[] Length, Func<int[], bool> Iterator, int[] IndexMin, int[] IndexMax) {
			if (Length == null) return;
			int LengthLength = Length.Length;
			if (IndexMin.LengthSafe() != LengthLength) throw new Exception("ArrayAnyDimensionExtensions.Iterate: Array size mismatch, IndexMin.Length = " + IndexMin.LengthSafe() + ", Number of array dimensions = " + LengthLength + ".");
			if (IndexMax.LengthSafe() != LengthLength) throw new Exception("ArrayAnyDimensionExtensions.Iterate: Array size mismatch, IndexMax.Length = " + IndexMax.LengthSafe() + ", Number of array dimensions = " + LengthLength + ".");
			int[] Indexes = IndexMin.CloneSmart();
			int j;
			ulong Total = 1UL;
			// A dimension whose maximum is below its minimum contributes 0 to the product, so an
			// empty range anywhere means no callback at all.
			for (j = 0; j < LengthLength; j++) Total *= (ulong)Math.Max(IndexMax[j] - IndexMin[j] + 1, 0);
			for (ulong s = 0; s < Total; s++) {
				for (j = 0; j < LengthLength; j++) {
					Indexes[j]++;
					if (Indexes[j] <= IndexMax[j]) break;
					else Indexes[j] = IndexMin[j];
				}
				if (Iterator(Indexes)) return;
			}
		}
		/// <summary>
		/// Walks the box of cells within IndexDiff[d] of IndexFixed in each dimension d, trimmed to
		/// the array bounds. For Length {10,10}, IndexFixed {1,8} and IndexDiff {2,2}, the box is
		/// {0,6}..{3,9}, which is 16 cells.
		/// </summary>
		public static void IterateLocal(this int[] Length, Func<int[], bool> Iterator, int[] IndexFixed, int[] IndexDiff) {
			if (Length == null) return;
			int LengthLength = Length.Length;
			if (IndexFixed.LengthSafe() != LengthLength) throw new Exception("ArrayAnyDimensionExtensions.IterateLocal: Array size mismatch, IndexFixed.Length = " + IndexFixed.LengthSafe() + ", Number of array dimensions = " + LengthLength + ".");
			if (IndexDiff.LengthSafe() != LengthLength) throw new Exception("ArrayAnyDimensionExtensions.IterateLocal: Array size mismatch, IndexDiff.Max.Length = " + IndexDiff.LengthSafe() + ", Number of array dimensions = " + LengthLength + ".");
			// Lower corners are clamped at 0 and upper corners at Length-1, so the box never
			// leaves the array.
			int[] IndexMin = new int[IndexFixed.Length].Assign(ix => (IndexFixed[ix] - IndexDiff[ix]).Max(0));
			int[] IndexMax = new int[IndexFixed.Length].Assign(ix => (IndexFixed[ix] + IndexDiff[ix]).Min(Length[ix] - 1));
			IterateRange(Length, Iterator, IndexMin, IndexMax);
		}
		public static void IterateLocal(this int[] Length, Func<int[], bool> Iterator, int[] IndexFixed, int IndexDiff) {
			if (Length == null) return;
			// Uses the absolute value of IndexDiff as the radius in every dimension.
			IterateLocal(Length, Iterator, IndexFixed, new int[Length.Length].AssignConst(Math.Abs(IndexDiff)));
		}
	}





	/// <summary>
	/// Jagged storage for any rank. Ranks 1 and 2 map straight onto a plain or jagged array. Higher
	/// ranks pick two dimensions, Idx0 and Idx1, whose index pair selects the outer row. The
	/// remaining dimensions, listed in Idx2 with their lengths in Length2, form a flat mixed-radix
	/// index inside that row.
	/// </summary>
	public class ArrayAnyDimension<T> : IArrayAnyDimension<T>, IArrayAnyDimension, ICloneable {
		private const int ClassVersion = 0;
		private	int[]			Length_;
		private	int[]			Length2;
		private	int				LengthLength_;
		private int				Idx0;
		private int				Idx1;
		private	int				Idx1_Offset;
		private	int[]			Idx2;
		private	ulong[]			Idx2_Offset;
		private	T[]				Arr1;
		private	T[][]			Arr;
		public	T				Null;
		private ulong			LengthTotal_;
		private ulong			LengthTotal1;
		private ulong			LengthTotal2;
		/// <summary>
		/// Same arithmetic as ArrayAnyDimensionExtensions.ToIndex with the arguments swapped. It is
		/// used for the inner row index when the rank is 5 or more.
		/// </summary>
		public  static ulong IndexArrayToIndex(int[] IndexArray, int[] Length) {
			switch (Length.Length) {
				case 0:	return 0UL;
				case 1:	return (ulong)IndexArray[0];
				case 2:	return (ulong)IndexArray[1] * (ulong)Length[0] + (ulong)IndexArray[0];
				case 3:	return ((ulong)IndexArray[2] * (ulong)Length[1] + (ulong)IndexArray[1]) * (ulong)Length[0] + (ulong)IndexArray[0];
				case 4:	return (((ulong)IndexArray[3] * (ulong)Length[2] + (ulong)IndexArray[2]) * (ulong)Length[1] + (ulong)IndexArray[1]) * (ulong)Length[0] + (ulong)IndexArray[0];
				case 5:	return ((((ulong)IndexArray[4] * (ulong)Length[3] + (ulong)IndexArray[3]) * (ulong)Length[2] + (ulong)IndexArray[2]) * (ulong)Length[1] + (ulong)IndexArray[1]) * (ulong)Length[0] + (ulong)IndexArray[0];
			}
			ulong Result = 0UL;
			for (int i = IndexArray.Length - 1; i >= 0; i--) Result = Result*(ulong)Length[i] + (ulong)IndexArray[i];
			return Result;
		}
		/// <summary>
		/// Same arithmetic as ArrayAnyDimensionExtensions.FromIndex with the arguments swapped.
		/// </summary>
		public static int[] IndexToIndexArray(ulong Index, int[] Length) {
			int[] IndexArray = new int[Length.Length];
			switch (Length.Length) {
				case 0:	break;
				case 1:
					IndexArray[0] = (int)Index;
					break;
				case 2: {
						ulong step_1 = (ulong)Length[0];
						IndexArray[0] = (int)(Index % step_1);
						IndexArray[1] = (int)(Index/ step_1);
					}
					break;
				case 3: {
						ulong step_1 = (ulong)Length[0];
						ulong step_2 = step_1 * (ulong)Length[1];
						IndexArray[2] = (int)(Index / step_2); Index -= (ulong)IndexArray[2] * step_2;
						IndexArray[1] = (int)(Index / step_1); Index -= (ulong)IndexArray[1] * step_1;
						IndexArray[0] = (int)Index;
					}
					break;
				case 4: {
						ulong step_1 = (ulong)Length[0];
						ulong step_2 = step_1 * (ulong)Length[1];
						ulong step_3 = step_2 * (ulong)Length[2];
						IndexArray[3] = (int)(Index / step_3); Index -= (ulong)IndexArray[3] * step_3;
						IndexArray[2] = (int)(Index / step_2); Index -= (ulong)IndexArray[2] * step_2;
						IndexArray[1] = (int)(Index / step_1); Index -= (ulong)IndexArray[1] * step_1;
						IndexArray[0] = (int)Index;
					}
					break;
				default: {
						ulong[] Step = new ulong[Length.Length];
						Step[0] = 1UL;
						for (int i = 1; i < IndexArray.Length; i++) Step[i] = Step[i - 1] * (ulong)Length[i - 1];
						for (int i = IndexArray.Length - 1; i >= 0; i--) {
							IndexArray[i] = (int)(Index / Step[i]); Index -= (ulong)IndexArray[i] * Step[i];
						}
					}
					break;
			}
			return IndexArray;
		}
		public ArrayAnyDimension(params int[] Length) {
			#region Check
			if (Length == null) throw new Exception(GetType().Name + ".ctor: Lendth array cannot be null.");
			if (Length.Length == 0) throw new Exception(GetType().Name + ".ctor: Lendth array cannot be empty (array mus have at least one dimension.");
			#endregion
			// The caller's array is kept by reference, so later changes to it by the caller show
			// through the Length property.
			Length_			= Length;
			LengthLength_	= Length_.Length;
			LengthTotal_	= 1UL;
			for (int i = 0; i < LengthLength; i++) LengthTotal_*= (ulong)Length[i];
			#region Initiate components
			Idx0			= 0;
			Idx1			= 0;
			LengthTotal1	= 0UL;
			LengthTotal2	= 0UL;
			// With any zero length the total is 0 and no storage is allocated.
			if (LengthTotal_ != 0UL) {
				switch (LengthLength_) {
					case 1:
						Arr1 = new T[Length[0]];
						break;
					case 2:
						Arr = new T[Length[0]][].Assign(ix => new T[Length[1]]);
						break;
					default:
						// Idx0 becomes the first dimension of greatest length. Idx1 is updated
						// whenever a length is smaller than the current Idx0's length. For
						// {2,5,3}: i=1 sets Idx0=1, and i=2 sets Idx1=2.
						for (int i = 0; i < Length.Length; i++) {
							if (Length[i] > Length[Idx0]) Idx0 = i;
							else if (Length[i] < Length[Idx0]) Idx1 = i;
						}
						// If all lengths are equal, neither index moves from 0, so Idx1 takes the
						// next dimension; for {4,4,4} that gives Idx0=0 and Idx1=1.
						if (Idx1 == Idx0) Idx1 = (Idx0 + 1) % LengthLength_;
						// Each outer row holds LengthTotal2 elements, the product of the remaining
						// lengths. For {2,5,3} this gives 15 rows of 2, and Idx1_Offset is 5.
						LengthTotal1	= (ulong)Length[Idx0] * (ulong)Length[Idx1];
						LengthTotal2	= LengthTotal_ / LengthTotal1;
						Idx1_Offset		= Length[Idx0];
						Idx2			= new int[LengthLength_].Assign(ix => ix).Remove(Idx0, Idx1);
						Length2			= Idx2.Convert(ix => Length[ix]);
						Idx2_Offset		= new ulong[Idx2.Length];
						Idx2_Offset[0]	= 1UL;
						// Idx2_Offset[i] is the stride of the i-th remaining dimension inside a
						// row, the product of the lengths of the earlier remaining dimensions.
						for (int i = 1; i < Idx2_Offset.Length; i++) Idx2_Offset[i] = Idx2_Offset[i-1] * (ulong)Length_[Idx2[i-1]];
						Arr				= new T[LengthTotal1][].Assign(ix => new T[LengthTotal2]);
						break;
				}
			}
			#endregion
		}
		/// <summary>
		/// Copies every layout field and duplicates the arrays through CloneSmart and CloneArray.
		/// The public Null field is not copied, so the copy's Null is default(T).
		/// </summary>
		public ArrayAnyDimension(ArrayAnyDimension<T> From) {
			Idx0			= From.Idx0;
			Idx1			= From.Idx1;
			Idx1_Offset		= From.Idx1_Offset;
			LengthTotal_	= From.LengthTotal_;
			LengthTotal1	= From.LengthTotal1;
			LengthTotal2	= From.LengthTotal2;
			LengthLength_	= From.LengthLength_;
			Length_			= From.Length_.CloneSmart();
			Length2			= From.Length2.CloneSmart();
			Idx2			= From.Idx2.CloneSmart();
			Idx2_Offset		= From.Idx2_Offset.CloneSmart();
			Arr1			= From.Arr1.CloneSmart();
			Arr				= From.Arr.CloneArray();
		}
		/// <summary>
		/// Stores the fields under prefix + "_" + a number from 1 to 13. Idx1 is not stored, and
		/// SetObjectData rebuilds it from Idx0 and Idx2.
		/// </summary>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			info.AddValue(prefix + 1.ToString(),	ClassVersion);
			info.AddValue(prefix + 2.ToString(),	Idx0);
			info.AddValue(prefix + 3.ToString(),	Idx1_Offset);
			info.AddValue(prefix + 4.ToString(),	LengthTotal_);
			info.AddValue(prefix + 5.ToString(),	LengthTotal1);
			info.AddValue(prefix + 6.ToString(),	LengthTotal2);
			info.AddValue(prefix + 7.ToString(),	LengthLength_);
			info.AddValue(prefix + 8.ToString(),	Length_);
			info.AddValue(prefix + 9.ToString(),	Length2);
			info.AddValue(prefix + 10.ToString(),	Idx2);
			info.AddValue(prefix + 11.ToString(),	Idx2_Offset);
			info.AddValue(prefix + 12.ToString(),	Arr1);
			info.AddValue(prefix + 13.ToString(),	Arr);
		}
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			int StoredClassVersion = info.GetInt32(prefix + 1.ToString());
			Idx0			= info.GetInt32(prefix + 2.ToString());
			Idx1_Offset		= info.GetInt32(prefix + 3.ToString());
			LengthTotal_	= info.GetUInt64(prefix + 4.ToString());
			LengthTotal1	= info.GetUInt64(prefix + 5.ToString());
			LengthTotal2	= info.GetUInt64(prefix + 6.ToString());
			LengthLength_	= info.GetInt32(prefix + 7.ToString());
			Length_			= info.GetValue<int[]>(prefix + 8.ToString());
			Length2			= info.GetValue<int[]>(prefix + 9.ToString());
			Idx2			= info.GetValue<int[]>(prefix + 10.ToString());
			Idx1			= 0;
			// The one dimension that is neither Idx0 nor listed in Idx2 is Idx1.
			if (Idx2 != null) for (int i = 0; i < LengthLength_; i++) if (i != Idx0 && Array.IndexOf(Idx2, i) < 0) Idx1 = i;
			Idx2_Offset		= info.GetValue<ulong[]>(prefix + 11.ToString());
			Arr1			= info.GetValue<T[]>(prefix + 12.ToString());
			Arr				= info.GetValue<T[][]>(prefix + 13.ToString());
		}
		public virtual object		Clone() {
			return new ArrayAnyDimension<T>(this);
		}
		public	object		Get(params int[] Index) {
			return this[Index];
		}
		public	void		Set(object Value, params int[] Index) {
			this[Index] = (T)Value;
		}
		public	int[]		Length { get {
			return Length_.Clone() as int[];
		} }
		public	ulong		LengthTotal { get {
			return LengthTotal_;
		} }
		public	int			LengthLength { get {
			return LengthLength_;
		} }
		public	Type		TypeOfElements { get {
			return typeof(T);
		} }
		/// <summary>
		/// Every access needs one index per dimension. For rank 3 or more, the outer row is
		/// Index[Idx1]*Length[Idx0]+Index[Idx0]. For {2,5,3}, element (1,4,2) is row 2*5+4 = 14,
		/// slot Index[0] = 1.
		/// </summary>
		public	T			this[params int[] Index] { get {
			#region Calculation
			switch (LengthLength_) {
				case 0:
					return Null;
				case 1:
					return Arr1[Index[0]];
				case 2:
					return Arr[Index[0]][Index[1]];
				case 3:
					return	Arr[Index[Idx1] * Idx1_Offset + Index[Idx0]][
								Index[Idx2[0]]
							];
				case 4:
					// For rank 4 the inner slot has two digits: the second remaining dimension
					// times the first one's length, plus the first one's index.
					return	Arr[Index[Idx1] * Idx1_Offset + Index[Idx0]][
								(ulong)(Index[Idx2[1]] * (long)Idx2_Offset[1] + Index[Idx2[0]])
							];
				default:
					// Rank 5 and up gathers the remaining dimensions' indexes and flattens them
					// against Length2.
					return	Arr[Index[Idx1] * Idx1_Offset + Index[Idx0]][
								IndexArrayToIndex(Idx2.Convert(ix => Index[ix]), Length2)
							];
			}
			#endregion
		} set {
			#region Calculation
			switch (LengthLength_) {
				case 1:
					Arr1[Index[0]]																= value;
					break;
				case 2:
					Arr[Index[0]][Index[1]]														= value;
					break;
				case 3:
					Arr[Index[Idx1] * Idx1_Offset + Index[Idx0]][Index[Idx2[0]]]				= value;
					break;
				case 4:
					Arr[Index[Idx1] * Idx1_Offset + Index[Idx0]][(ulong)(Index[Idx2[1]] * (long)Idx2_Offset[1] + Index[Idx2[0]])] = value;
					break;
				default:
					Arr[Index[Idx1] * Idx1_Offset + Index[Idx0]][IndexArrayToIndex(Idx2.Convert(ix => Index[ix]), Length2)]=value;
					break;
			}
			#endregion
		} }
	}
	/// <summary>
	/// Keeps every element in one flat array of LengthTotal elements, addressed through
	/// ArrayAnyDimensionExtensions.ToIndex. Dimension 0 therefore varies fastest in memory.
	/// </summary>
	public class ArrayAnyDimensionLinear<T> : IArrayAnyDimension<T>, IArrayAnyDimension, ICloneable {
		private const int ClassVersion = 0;
		private	int[]			Length_;
		private	int				LengthLength_;
		private	T[]				Arr;
		public	T				Null;
		private ulong			LengthTotal_;
		/// <summary>
		/// The constructor checks shape and stores it the same way as ArrayAnyDimension. A zero
		/// length gives an empty backing array.
		/// </summary>
		public ArrayAnyDimensionLinear(params int[] Length) {
			#region Check
			if (Length == null) throw new Exception(GetType().Name + ".ctor: Lendth array cannot be null.");
			if (Length.Length == 0) throw new Exception(GetType().Name + ".ctor: Lendth array cannot be empty (array mus have at least one dimension.");
			#endregion
			Length_			= Length;
			LengthLength_	= Length_.Length;
			LengthTotal_	= 1UL;
			for (int i = 0; i < LengthLength; i++) LengthTotal_*= (ulong)Length[i];
			#region Initiate components
			Arr				= new T[LengthTotal_];
			#endregion
		}
		/// <summary>
		/// Copies the shape and duplicates the flat element array through CloneSmart. Null is not
		/// carried over.
		/// </summary>
		public ArrayAnyDimensionLinear(ArrayAnyDimensionLinear<T> From) {
			LengthTotal_	= From.LengthTotal_;
			LengthLength_	= From.LengthLength_;
			Length_			= From.Length_.CloneSmart();
			Arr				= From.Arr.CloneSmart();
		}
		/// <summary>
		/// Keys 1 to 5 after the prefix hold the version, total, rank, shape and elements.
		/// SetObjectData reads them in the same order.
		/// </summary>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			info.AddValue(prefix + 1.ToString(),	ClassVersion);
			info.AddValue(prefix + 2.ToString(),	LengthTotal_);
			info.AddValue(prefix + 3.ToString(),	LengthLength_);
			info.AddValue(prefix + 4.ToString(),	Length_);
			info.AddValue(prefix + 5.ToString(),	Arr);
		}
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			int StoredClassVersion = info.GetInt32(prefix + 1.ToString());
			LengthTotal_	= info.GetUInt64(prefix + 2.ToString());
			LengthLength_	= info.GetInt32(prefix + 3.ToString());
			Length_			= info.GetValue<int[]>(prefix + 4.ToString());
			Arr				= info.GetValue<T[]>(prefix + 5.ToString());
		}
		public virtual object		Clone() {
			return new ArrayAnyDimensionLinear<T>(this);
		}
		public	object		Get(params int[] Index) {
			return this[Index];
		}
		public	void		Set(object Value, params int[] Index) {
			this[Index] = (T)Value;
		}
		public	int[]		Length { get {
			return Length_.Clone() as int[];
		} }
		public	ulong		LengthTotal { get {
			return LengthTotal_;
		} }
		public	int			LengthLength { get {
			return LengthLength_;
		} }
		public	Type		TypeOfElements { get {
			return typeof(T);
		} }
		/// <summary>
		/// No bounds check is made per dimension. An index that overruns one dimension but keeps
		/// the flat index under LengthTotal reaches another element.
		/// </summary>
		public	T			this[params int[] Index] { get {
			return Arr[ArrayAnyDimensionExtensions.ToIndex(Length_, Index)];
		} set {
			Arr[ArrayAnyDimensionExtensions.ToIndex(Length_, Index)] = value;
		} }
	}
	/// <summary>
	/// Holds only cells that have been assigned, in an ArrayOfAnyType keyed by the flat ToIndex
	/// value. Memory therefore follows the number of stored cells rather than LengthTotal.
	/// </summary>
	public class ArrayAnyDimensionSparce<T> : IArrayAnyDimension<T>, IArrayAnyDimension, ICloneable {
		private const int ClassVersion = 0;
		private	int[]			Length_;
		private	int				LengthLength_;
		private	ArrayOfAnyType<ulong, T>	Arr;
		public	T				Null;
		private ulong			LengthTotal_;
		public ArrayAnyDimensionSparce(params int[] Length) {
			#region Check
			if (Length == null) throw new Exception(GetType().Name + ".ctor: Lendth array cannot be null.");
			if (Length.Length == 0) throw new Exception(GetType().Name + ".ctor: Lendth array cannot be empty (array mus have at least one dimension.");
			#endregion
			Length_			= Length;
			LengthLength_	= Length_.Length;
			LengthTotal_	= 1UL;
			for (int i = 0; i < LengthLength; i++) LengthTotal_*= (ulong)Length[i];
			#region Initiate components
			// The map starts empty. Access uses the same flat index as the linear container.
			Arr				= new ArrayOfAnyType<ulong, T>();
			#endregion
		}
		/// <summary>
		/// The copy is rebuilt from the source map's key array and value array.
		/// </summary>
		public ArrayAnyDimensionSparce(ArrayAnyDimensionSparce<T> From) {
			LengthTotal_	= From.LengthTotal_;
			LengthLength_	= From.LengthLength_;
			Length_			= From.Length_.CloneSmart();
			Arr				= new ArrayOfAnyType<ulong, T>(From.Arr.ToIndexArray(), From.Arr.ToObjectArray());
		}
		/// <summary>
		/// The map is saved as two parallel arrays, flat indexes under key 5 and values under key
		/// 6. SetObjectData pairs them back into a new map.
		/// </summary>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			info.AddValue(prefix + 1.ToString(),	ClassVersion);
			info.AddValue(prefix + 2.ToString(),	LengthTotal_);
			info.AddValue(prefix + 3.ToString(),	LengthLength_);
			info.AddValue(prefix + 4.ToString(),	Length_);
			info.AddValue(prefix + 5.ToString(),	Arr.ToIndexArray());
			info.AddValue(prefix + 6.ToString(),	Arr.ToObjectArray());
		}
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			int StoredClassVersion = info.GetInt32(prefix + 1.ToString());
			LengthTotal_	= info.GetUInt64(prefix + 2.ToString());
			LengthLength_	= info.GetInt32(prefix + 3.ToString());
			Length_			= info.GetValue<int[]>(prefix + 4.ToString());
			Arr				= new ArrayOfAnyType<ulong, T>(info.GetValue<ulong[]>(prefix + 5.ToString()), info.GetValue<T[]>(prefix + 6.ToString()));
		}
		public virtual object		Clone() {
			return new ArrayAnyDimensionSparce<T>(this);
		}
		public	object		Get(params int[] Index) {
			return this[Index];
		}
		public	void		Set(object Value, params int[] Index) {
			this[Index] = (T)Value;
		}
		public	int[]		Length { get {
			return Length_.Clone() as int[];
		} }
		public	ulong		LengthTotal { get {
			return LengthTotal_;
		} }
		public	int			LengthLength { get {
			return LengthLength_;
		} }
		public	Type		TypeOfElements { get {
			return typeof(T);
		} }
		/// <summary>
		/// Both get and set go through the flat index, so two tuples with the same flat index share
		/// one cell.
		/// </summary>
		public	T			this[params int[] Index] { get {
			return Arr[ArrayAnyDimensionExtensions.ToIndex(Length_, Index)];
		} set {
			Arr[ArrayAnyDimensionExtensions.ToIndex(Length_, Index)] = value;
		} }
	}
}
