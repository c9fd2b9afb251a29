/*
 * Gives per-pixel read and write access to a bitmap through a managed copy of its bytes. LockBits
 * locks the whole bitmap as 32 bpp ARGB and copies stride × Height bytes into pixels. GetPixel and
 * SetPixel only index that array. UnlockBits copies the array back and releases the lock. Calls
 * must run LockBits, then any pixel access, then UnlockBits, and changes reach the bitmap only at
 * UnlockBits.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace LockBitmapLib
{
    /// <summary>
    /// Fast pixel access to a 32 bpp ARGB bitmap: LockBits copies its pixels into a buffer,
    /// GetPixel/SetPixel work on that buffer and UnlockBits writes it back into the bitmap.
    /// </summary>
    public class clsLockBitmap
    {
        private readonly Bitmap source;
        private BitmapData bitmapData;
        private byte[] pixels;
        private int stride;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public clsLockBitmap(Bitmap source)
        {
            this.source = source;
        }

        public void LockBits()
        {
            Width = source.Width;
            Height = source.Height;
            bitmapData = source.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            stride = bitmapData.Stride;
            // The buffer is sized with stride, which can exceed Width × 4 because of row padding,
            // so the copy covers every row in full.
            pixels = new byte[stride * Height];
            Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
        }

        public void UnlockBits()
        {
            Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
            source.UnlockBits(bitmapData);
        }

        public Color GetPixel(int x, int y)
        {
            // Rows are stride bytes apart and pixels 4 bytes apart, so stride 400, x 2, y 3 gives
            // 1208. Coordinates are not checked: they must lie inside Width and Height or the
            // index lands in another row or outside the array. The bytes are stored B, G, R, A.
            int i = y * stride + x * 4;
            return Color.FromArgb(pixels[i + 3], pixels[i + 2], pixels[i + 1], pixels[i]);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = y * stride + x * 4;
            // The channels are written in the same B, G, R, A order that GetPixel reads them.
            pixels[i] = color.B;
            pixels[i + 1] = color.G;
            pixels[i + 2] = color.R;
            pixels[i + 3] = color.A;
        }
    }
}
