using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Basics;
using BasicsWinCtrlUnsafe;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Base class for all kind of bitmap rows.
    /// </summary>
    public abstract class BitmapRow
        :
        IDisposable,
        ICloneable
    {
        /// <summary>
        /// The raw image data in bytes, single row of a bitmap image.
        /// </summary>
        public readonly byte[] Bytes;

        /// <summary>
        /// The raw data of a bitmap row in int32.
        /// </summary>
        public readonly ArrayDWordFromByte DWord;

        /// <summary>
        /// Number of pixel per row.
        /// </summary>
        public abstract int PixelPerRow { get; }

        /// <summary>
        /// Returns a array of pixel values.
        /// </summary>
        /// <returns></returns>
        public abstract object[] ToPixelArray();

        /// <summary>
        /// Clone the current instance.
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();

        //-------------------------------------------------------------------------
        //Construction / destruction
        //-------------------------------------------------------------------------
        private bool Disposed_ = false;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Bytes"></param>
        /// <param name="BitsPerPixel"></param>
        /// <param name="ColorChannels"></param>
        public BitmapRow(byte[] Bytes, int BitsPerPixel, int ColorChannels)
        {
            // The row keeps the caller's array itself, not a copy, so writes through SetPixel are
            // seen by every holder of that array.
            this.Bytes = Bytes;
            // DWord is built over the same byte array, giving a 32-bit view of the data that Bytes
            // holds.
            this.DWord = new ArrayDWordFromByte(Bytes);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~BitmapRow()
        {
            // The finalizer does not run Dispose, so a subclass's Dispose logic, such as a write-back,
            // runs only when the row is disposed, never when it is only collected.
            Disposed_ = true;
        }

        /// <summary>
        /// Stores whether this instance is disposed.
        /// </summary>
        public bool Disposed
        {
            get { return Disposed_; }
        }

        /// <summary>
        /// Release all resources of this instance.
        /// </summary>
        public virtual void Dispose()
        {
            // Repeated calls return here, so Dispose can be called any number of times.
            if (Disposed_) return;
            Disposed_ = true;
            // Once disposed there is nothing left for the finalizer to do.
            GC.SuppressFinalize(this);
        }
    }

    public class BitmapRow16bppGray
        :
        BitmapRow
    {
        private int PixelPerRow_;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Bytes"></param>
        public BitmapRow16bppGray(byte[] Bytes)
            :
            base(Bytes, 16, 1)
        {
            // Two bytes per gray pixel; integer division drops a trailing odd byte, so 7 bytes
            // give 3 pixels.
            this.PixelPerRow_ = Bytes.Length / 2;
        }

        /// <summary>
        /// Number of pixel per row.
        /// </summary>
        public override int PixelPerRow
        {
            get { return PixelPerRow_; }
        }

        /// <summary>
        /// Returns the 16 Bit Gray value at position iX.
        /// </summary>
        /// <param name="iX"></param>
        /// <returns></returns>
        public UInt16 GetPixel(int iX)
        {
            // Pixel iX starts at byte 2 * iX, for example pixel 5 at byte 10.
            return Bytes.ToUInt16(2 * iX);
        }

        /// <summary>
        /// Set the row bytes at the position iX to Gray16.
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="Gray16"></param>
        public void SetPixel(int iX, UInt16 Gray16)
        {
            Bytes.FromUInt16(2 * iX, Gray16);
        }

        /// <summary>
        /// Returns an array of pixels.
        /// </summary> 
        /// <returns></returns>
        public override object[] ToPixelArray()
        {
            // An empty byte array gives an empty pixel array.
            object[] PixelArray = new object[PixelPerRow];
            for (int iX = 0; iX < PixelPerRow; iX++) PixelArray[iX] = GetPixel(iX);
            return PixelArray;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone refers to the same byte array as this row, so writes through either row
            // are seen by both.
            return new BitmapRow16bppGray(Bytes);
        }
    }

    public class BitmapRow48bppRGB
        :
        BitmapRow
    {

        private int PixelPerRow_;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Bytes"></param>
        public BitmapRow48bppRGB(byte[] Bytes)
            :
            base(Bytes, 48, 3)
        {
            // Six bytes per pixel (three 16-bit channels); 600 bytes give 100 pixels, and any
            // remainder below 6 is ignored.
            this.PixelPerRow_ = Bytes.Length / 6;
        }

        /// <summary>
        /// Number of pixel per row.
        /// </summary>
        public override int PixelPerRow
        {
            get { return PixelPerRow_; }
        }

        /// <summary>
        /// Returns the 64 Bit Argb value at position iX (pixel number).
        /// </summary>
        /// <param name="iX"></param>
        /// <returns></returns>
        public Color64 GetPixel(int iX)
        {
            // Pixel iX occupies the 6 bytes starting at 6 * iX, for example pixel 4 at bytes 24 to
            // 29.
            return Color64.FromArgb(Bytes.ToUInt48(6 * iX));
        }

        /// <summary>
        /// Set the 64 Bit Argb value of the row bytes at pixel number iX.
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="Color64"></param>
        public void SetPixel(int iX, Color64 Color64)
        {
            Bytes.FromUInt48(6 * iX, Color64.ToArgb());
        }

        /// <summary>
        /// Returns an array of pixels.
        /// </summary>
        public override object[] ToPixelArray()
        {
            object[] PixelArray = new object[PixelPerRow];
            for (int iX = 0; iX < PixelPerRow; iX++) PixelArray[iX] = GetPixel(iX);
            return PixelArray;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone refers to the same byte array as this row.
            return new BitmapRow48bppRGB(Bytes);
        }
    }

    /// <summary>
    /// Class to represent a single 48 Bpp row image data.
    /// </summary>
    public class BitmapRow48bppRGBWin
        :
        BitmapRow48bppRGB
    {
        /// <summary>
        /// Builds a 6-bytes-per-pixel row from a source with 4 bytes per pixel.
        /// </summary>
        private static byte[] GetBytes(BitmapData BitmapData, int RowIndex)
        {
            int SourceBytesPerPixel = 4;
            // Despite the name, this is bytes per pixel in the target row, 6.
            int BitsPerPixel = 48/8;
            int Width = BitmapData.Width;
            // For example, a width of 100 gives a 600-byte row.
            int BytesPerRow = Width * BitsPerPixel;
            byte[] Bytes = new byte[BytesPerRow];

            // Stride, not Width times 4, gives the row start; for example, row 3 with a stride of
            // 400 starts at byte 1200.
            int offsetRow = RowIndex * BitmapData.Stride;

            // Source bytes 0, 1 and 2 of each pixel go to target bytes 1, 3 and 5, one per 16-bit
            // channel; source byte 3 is not copied.
            BitmapData.Scan0.CopyToByte(offsetRow, SourceBytesPerPixel, Bytes, 1, BitsPerPixel, Width);
            BitmapData.Scan0.CopyToByte(offsetRow + 1, SourceBytesPerPixel, Bytes, 3, BitsPerPixel, Width);
            BitmapData.Scan0.CopyToByte(offsetRow + 2, SourceBytesPerPixel, Bytes, 5, BitsPerPixel, Width);

            return Bytes;
        }

        /// <summary>
        /// Writes the row back using the same offsets as GetBytes, so a row read and then written
        /// keeps its layout.
        /// </summary>
        private static void SetBytes(byte[] bytes, BitmapData BitmapData, int RowIndex)
        {
            int SourceBytesPerPixel = 4;
            int BitsPerPixel = 48 / 8;
            int Width = BitmapData.Width;
            int BytesPerRow = Width * BitsPerPixel;
            int offsetRow = RowIndex * BitmapData.Stride;

            // Target bytes 1, 3 and 5 of each 6-byte pixel go back to source bytes 0, 1 and 2.
            BitmapData.Scan0.CopyFromByte(offsetRow, SourceBytesPerPixel, bytes, 1, BitsPerPixel, Width);
            BitmapData.Scan0.CopyFromByte(offsetRow + 1, SourceBytesPerPixel, bytes, 3, BitsPerPixel, Width);
            BitmapData.Scan0.CopyFromByte(offsetRow + 2, SourceBytesPerPixel, bytes, 5, BitsPerPixel, Width);
        }

        private System.Drawing.Imaging.BitmapData BitmapData;
        private Int32 RowIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="BitmapData"></param>
        /// <param name="RowIndex"></param>
        public BitmapRow48bppRGBWin(BitmapData BitmapData, int RowIndex)
            :
            base(GetBytes(BitmapData, RowIndex))
        {
            // Kept so that Dispose can write the row back into the same bitmap row.
            this.BitmapData = BitmapData;
            this.RowIndex = RowIndex;
        }

        /// <summary>
        /// Releases all managed and unmanaged data.
        /// </summary>
        public override void Dispose()
        {
            // Changes made through SetPixel reach the bitmap only here, when the row is disposed.
            if (BitmapData != null)
            {
                try
                {
                    SetBytes(Bytes, BitmapData, RowIndex);
                }
                catch(Exception ex) 
                {
                }
                finally
                {
                    // Clearing BitmapData means a second Dispose call, or the finalizer, does not
                    // write the row back again.
                    BitmapData = null;
                    RowIndex = -1;
                }
            }
            // The base call marks the row disposed and suppresses finalization.
            base.Dispose();
        }
    }

    /// <summary>
    /// Class to represent a single 64 Bpp row image data.
    /// </summary>
    public class BitmapRow64bppARGB
        : 
        BitmapRow
    {
        private int PixelPerRow_;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Bytes"></param>
        public BitmapRow64bppARGB(byte[] Bytes)
            :
            base(Bytes, 64, 4)
        {
            // Eight bytes per pixel (four 16-bit channels); 80 bytes give 10 pixels.
            this.PixelPerRow_ = Bytes.Length / 8;
        }

        /// <summary>
        /// Number of pixel per row.
        /// </summary>
        public override int PixelPerRow
        {
            get { return PixelPerRow_; }
        }

        /// <summary>
        /// Returns the 64 Bit Argb value at position iX (pixel number).
        /// </summary>
        /// <param name="iX"></param>
        /// <returns></returns>
        public Color64 GetPixel(int iX)
        {
            // Pixel iX occupies the 8 bytes starting at 8 * iX.
            return Color64.FromArgb(Bytes.ToUInt64(8 * iX));
        }

        /// <summary>
        /// Set the 64 Bit Argb value of the row bytes at pixel number iX.
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="Color64"></param>
        public void SetPixel(int iX, Color64 Color64)
        {
            Bytes.FromUInt64(8 * iX, Color64.ToArgb());
        }

        /// <summary>
        /// Returns an array of pixels.
        /// </summary>
        public override object[] ToPixelArray()
        {
            object[] PixelArray = new object[PixelPerRow];
            for (int iX = 0; iX < PixelPerRow; iX++) PixelArray[iX] = GetPixel(iX);
            return PixelArray;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone refers to the same byte array as this row.
            return new BitmapRow64bppARGB(Bytes);
        }
    }

    /// <summary>
    /// 128bit image data.
    /// </summary>
    public class BitmapRowFloatARGB
        :
        BitmapRow,
        ICloneable
    {
        /// <summary>
        /// Four 32-bit floats per pixel.
        /// </summary>
        private const int BitsPerPixel = 128; // 4 x 32 
        /// <summary>
        /// The Color-Data.
        /// </summary>
        public readonly float[] Data;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Data"></param>
        public BitmapRowFloatARGB(float[] Data)
            :
            base(new byte[0], BitsPerPixel, 4)
        {
            // The pixel data lives only in Data; the base Bytes and DWord are empty for this
            // class.
            this.Data = Data;
        }

        /// <summary>
        /// Number of pixel per row.
        /// </summary>
        public override int PixelPerRow
        {
            // Four floats per pixel, so 12 floats give 3 pixels and a remainder is ignored.
            get { return Data.Length / 4; }
        }

        /// <summary>
        /// Returns a color (pixel value).
        /// </summary>
        /// <param name="iX"></param>
        /// <returns></returns>
        public ColorF GetPixel(int iX)
        {
            int index = 4 * iX;
            // The stored order is A, R, G, B, starting at float 4 * iX.
            return ColorF.FromArgb(Data[index], Data[index + 1], Data[index + 2], Data[index + 3]);
        }

        /// <summary>
        /// Sets a single pixel.
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="ColorF"></param>
        public void SetPixel(int iX, ColorF ColorF)
        {
            int index = 4 * iX;
            // Writes in the same A, R, G, B order that GetPixel reads.
            Data[index] = ColorF.A;
            Data[index + 1] = ColorF.R;
            Data[index + 2] = ColorF.G;
            Data[index + 3] = ColorF.B;
        }

        /// <summary>
        /// Returns an array of pixels.
        /// </summary>
        public override object[] ToPixelArray()
        {
            object[] array = new object[PixelPerRow];
            for (int iX = 0; iX < array.Length; iX++) array[iX] = this.GetPixel(iX);
            return array;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone refers to the same float array as this row.
            return new BitmapRowFloatARGB(this.Data);
        }
    }

    /// <summary>
    /// 96bit image data.
    /// </summary>
    public class BitmapRowFloatRGB
        :
        BitmapRow,
        ICloneable
    {
        /// <summary>
        /// Three 32-bit floats per pixel, with no alpha.
        /// </summary>
        private const int BitsPerPixel = 96;//3 x 32

        private float[] Data;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Data"></param>
        public BitmapRowFloatRGB(float[] Data)
            :
            base(new byte[0], BitsPerPixel, 3)
        {
            // The pixel data lives only in Data; the base Bytes and DWord are empty.
            this.Data = Data;
        }

        /// <summary>
        /// Number of pixel per row.
        /// </summary>
        public override int PixelPerRow
        {
            // Three floats per pixel, so 9 floats give 3 pixels.
            get { return Data.Length / 3; }
        }

        /// <summary>
        /// Returns a color/pixel value.
        /// </summary>
        /// <param name="iX"></param>
        /// <returns></returns>
        public ColorF GetPixel(int iX)
        {
            int index = 3 * iX;
            // The stored order is R, G, B, starting at float 3 * iX.
            return ColorF.FromArgb(Data[index], Data[index + 1], Data[index + 2]);
        }

        /// <summary>
        /// Sets a single pixel.
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="ColorF"></param>
        public void SetPixel(int iX, ColorF ColorF) {
            int index = 3 * iX;
            // No alpha is stored; the A value of ColorF is dropped.
            Data[index] = ColorF.R;
            Data[index + 1] = ColorF.G;
            Data[index + 2] = ColorF.B;
        }

        /// <summary>
        /// Returns an array of pixels.
        /// </summary>
        /// <returns></returns>
        public override object[] ToPixelArray()
        {
            object[] array = new object[PixelPerRow];
            for (int iX = 0; iX < array.Length; iX++) array[iX] = this.GetPixel(iX);
            return array;
        }


        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone refers to the same float array as this row.
            return new BitmapRowFloatRGB(this.Data);
        }
    }
}
