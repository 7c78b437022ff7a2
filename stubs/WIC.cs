// Replacement for SharpDX.WIC (the Windows Imaging Component is a Windows library): decodes the image
// file through System.Drawing and hands its pixels on as premultiplied RGBA, four bytes a pixel.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SharpDX.WIC
{
    public enum DecodeOptions { CacheOnDemand }

    public static class PixelFormat
    {
        public static readonly Guid Format32bppPRGBA = new Guid("3cc4a650-a527-4d37-a916-3142c7ebedba");
    }

    public class ImagingFactory2 : StandIn { }

    public class BitmapSource : IDisposable
    {
        internal Bitmap Bitmap;

        public Size2 Size => new Size2(Bitmap.Width, Bitmap.Height);

        public void Dispose() => Bitmap?.Dispose();
    }

    public class BitmapDecoder : BitmapSource
    {
        public BitmapDecoder(ImagingFactory2 factory, string fileName, DecodeOptions options) { Bitmap = new Bitmap(fileName); }

        public BitmapSource GetFrame(int index) => this;
    }

    public class FormatConverter : BitmapSource
    {
        public FormatConverter(ImagingFactory2 factory) { }

        public void Initialize(BitmapSource source, Guid pixelFormat) { Bitmap = source.Bitmap; }

        public void CopyPixels(int stride, DataStream stream)
        {
            var area = new System.Drawing.Rectangle(0, 0, Bitmap.Width, Bitmap.Height);
            var data = Bitmap.LockBits(area, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var row = new byte[Bitmap.Width * 4];
            for (int y = 0; y < Bitmap.Height; y++)
            {
                // Each pixel is read as B, G, R, A and written as R, G, B, A, the colour times alpha.
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (int x = 0; x < row.Length; x += 4)
                {
                    byte b = row[x], r = row[x + 2], a = row[x + 3];
                    row[x] = (byte)(r * a / 255);
                    row[x + 1] = (byte)(row[x + 1] * a / 255);
                    row[x + 2] = (byte)(b * a / 255);
                }
                stream.Position = (long)y * stride;
                stream.Write(row, 0, row.Length);
            }
            Bitmap.UnlockBits(data);
        }
    }
}
