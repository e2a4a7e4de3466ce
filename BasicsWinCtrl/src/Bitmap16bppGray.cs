/*
 * Holds a 16-bit grayscale image as one byte array per row, two bytes per pixel, with a
 * BitmapRow16bppGray per row that reads and writes pixels. The byte-array constructor takes the
 * given arrays as its storage and gets width from the first row and height from the row count. The
 * other constructors allocate zeroed rows through BytesNew. The copy constructor and Clone copy
 * the row bytes into new arrays.
 */
using System;
using System.Drawing;

namespace BasicsWinCtrl {
	public class Bitmap16bppGray : IBitmap16Gray, ICloneable, IDisposable {
		BitmapRow16bppGray[] Rows;
		private static byte[][] BytesNew(Size Size) {
			byte[][] Bytes = new byte[Size.Height][];
			// Each row holds Width*2 bytes; a width of 640 gives 1280-byte rows.
			int iIndex = Size.Width * 2;
			for (int Row = 0; Row < Bytes.Length; Row++)
				Bytes[Row] = new byte[iIndex];
			return Bytes;
		}
		public Bitmap16bppGray(byte[][] Bytes, PointF Resolution) {
			// The arrays are kept rather than copied, so the caller and the row wrappers share
			// this storage.
			b = Bytes;
			Rows = new BitmapRow16bppGray[b.Length];
			for (int Row = 0; Row < Rows.Length; Row++)
				Rows[Row] = new BitmapRow16bppGray(b[Row]);

			// With zero rows the size is empty; otherwise the width comes from the first row only.
			if (Rows.Length != 0)
				Size_ = new Size(Rows[0].PixelPerRow, Rows.Length);
			else
				Size_ = Size.Empty;
			this.Resolution = Resolution;
		}
		public Bitmap16bppGray(Size Size, PointF Resolution) :
			this(BytesNew(Size),Resolution) {
		}

		public Bitmap16bppGray(Bitmap16bppGray From) :
			this(BytesNew(From.Size),From.Resolution) {
			byte[][] bSource = From.b;
			// Each row copies as many bytes as the first new row holds, so every source row must
			// be at least that long.
			if (b.Length != 0) {
				int iBytes = b[0].Length;
				for (int Row = 0; Row < b.Length; Row++) {
					System.Array.Copy(bSource[Row], b[Row], iBytes);
				}
			}
		}
		~Bitmap16bppGray() {
			Dispose();
		}
		public int BytesPerPixel {
			get { return 2; }
		}
		private Size Size_;
		public Size Size { get { return Size_; } }
		private PointF Resolution_;
		public PointF Resolution { 
			get { return Resolution_; } 
			set { Resolution_ = value; } }
		public ushort this[int iX, int iY] {
			get { return Rows[iY].GetPixel(iX); }
			set { Rows[iY].SetPixel(iX, value); }
		}
		private byte[][] b = new byte[0][];
		/// <summary>
		/// Gets/Sets the raw bytes of a row with the specified height.
		/// </summary>
		/// <param name="iY">Height</param>
		/// <returns>Values</returns>
		public byte[] this[int iY] {
			// Returns the stored array itself, so writing into it changes the pixels.
			get { 
				return b[iY]; 
			}
			set {
				if ((iY < 0) || (iY >= b.Length))
					throw new Exception("Bitmap16bppGray.set[int]: Index = " + iY.ToString() + " out of range = [0," + b.Length.ToString() + "] (Size = " + Size.ToString() + ").");
				if (value == null)
					throw new Exception("Bitmap16bppGray.set[int]: Value cannot be null (Size = " + Size.ToString() + ").");
				if (value.Length != b[iY].Length)
					throw new Exception("Bitmap16bppGray.set[int]: Array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + b[iY].Length.ToString() + " (Size = " + Size.ToString() + ").");
				// Copies into the existing row array so the row wrapper stays bound to it.
				System.Array.Copy(value, b[iY], value.Length);
			}
		}
		public ushort this[Point pt] {
			get { return Rows[pt.Y].GetPixel(pt.X); }
			set { Rows[pt.Y].SetPixel(pt.X, value); }
		}

		private ColorChannel ColorChannel_ = ColorChannel.Undefined;
		public ColorChannel ColorChannel {
			get { return ColorChannel_; }
			set {
				// Undefined enum values are stored as Undefined.
				if (!Enum.IsDefined(typeof(ColorChannel), value))
					value = ColorChannel.Undefined;
				ColorChannel_ = value;
			}
		}
		public virtual void Dispose() {
			// b is null after the first call, so a later call only suppresses finalization.
			if (b != null) {
				for (int Row = 0; Row < b.Length; Row++) {
					Rows[Row] = null;
					b[Row] = null;
				}
				b = null;
				GC.Collect();
			}
			GC.SuppressFinalize(this);
		}
		public override string ToString() {
			return base.ToString() + "." + Size.ToString();
		}
		public object Clone() {
			return new Bitmap16bppGray(this);
		}
	}
}
