// Stand-in for the Atalasoft imaging library, namespace Atalasoft.Imaging.Memory: the pixel
// memory of an image and an accessor that hands out one scanline at a time (a copy of the row,
// written back on release), as part 002's BitmapRow*Atala classes use it.
using System;

namespace Atalasoft.Imaging.Memory
{
	public class PixelMemory : IDisposable
	{
		private byte[] Data;
		public readonly int Width, Height, BitsPerPixel;

		internal PixelMemory(int Width, int Height, int BitsPerPixel)
		{
			this.Width = Width;
			this.Height = Height;
			this.BitsPerPixel = BitsPerPixel;
			Data = new byte[(long)RowStride * Height];
		}

		/// <summary>Bytes per row, without padding.</summary>
		public int RowStride { get { return (Width * BitsPerPixel + 7) / 8; } }

		public bool Disposed { get { return Data == null; } }

		public PixelAccessor AcquirePixelAccessor()
		{
			if (Disposed) throw new ObjectDisposedException("PixelMemory");
			return new PixelAccessor(this);
		}

		internal void ReadRow(int Row, byte[] Into)
		{
			if (Disposed) throw new ObjectDisposedException("PixelMemory");
			Buffer.BlockCopy(Data, Row * RowStride, Into, 0, RowStride);
		}

		internal void WriteRow(int Row, byte[] From)
		{
			if (Disposed) throw new ObjectDisposedException("PixelMemory");
			Buffer.BlockCopy(From, 0, Data, Row * RowStride, RowStride);
		}

		public void Dispose()
		{
			Data = null;
		}
	}

	/// <summary>Hands out one scanline at a time; ReleaseScanline writes it back.</summary>
	public class PixelAccessor : IDisposable
	{
		private byte[] Row;
		private int RowIndex = -1;

		internal PixelAccessor(PixelMemory Owner)
		{
			this.Owner = Owner;
		}

		/// <summary>The memory this accessor reads and writes.</summary>
		internal PixelMemory Owner { get; private set; }

		/// <summary>A copy of the row's bytes; a scanline still acquired is released first.</summary>
		public byte[] AcquireScanline(int RowIndex)
		{
			if (Owner == null) throw new ObjectDisposedException("PixelAccessor");
			if (RowIndex < 0 || RowIndex >= Owner.Height) throw new ArgumentOutOfRangeException("RowIndex");
			if (this.RowIndex >= 0) ReleaseScanline();
			Row = new byte[Owner.RowStride];
			Owner.ReadRow(RowIndex, Row);
			this.RowIndex = RowIndex;
			return Row;
		}

		/// <summary>Writes the acquired row back into the pixel memory.</summary>
		public void ReleaseScanline()
		{
			if (RowIndex < 0) return;
			Owner.WriteRow(RowIndex, Row);
			RowIndex = -1;
			Row = null;
		}

		public void Dispose()
		{
			if (Owner != null && !Owner.Disposed) ReleaseScanline();
			Owner = null;
		}
	}
}
