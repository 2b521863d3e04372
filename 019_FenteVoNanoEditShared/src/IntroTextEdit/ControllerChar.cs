/*
 * Holds one 6×8 dot glyph as a boolean grid indexed [column, row]. It is filled from column bytes
 * read from a stream and drawn as a bitmap scaled by a pixel size.
 */
using System.IO;
using System.Drawing;

namespace FenteVo.NanoEdit.Shared.IntroTextEdit
{
    public class ControllerChar
    {
        public static int Width = 6;
        public static int Height = 8;

        private bool[,] _pixel;
        
        public ControllerChar()
        {
            _pixel = new bool[Width, Height];
        }

        public void LoadFromStream(Stream stream)
        {
            // Only Width - 1 bytes are read, one per column, so the last column stays false and
            // leaves a blank gap after each glyph; bit n sets row n, e.g. 0x05 lights rows 0 and
            // 2.
            byte[] bits = new byte[Width - 1];
            stream.Read(bits, 0, bits.Length);
            int x = 0;
            foreach (byte charLine in bits)
            {
                for (int bit = 0; bit < 8; bit++ )
                {
                    Pixel[x, bit] = ((charLine >> bit) & 1) != 0;
                }

                x++;
            }
        }

        public Bitmap GetBitmap(Color fontColor, int pixelSize)
        {
            Bitmap bitmap = new Bitmap(Width * pixelSize, Height * pixelSize);
            for (int x = 0; x < Width * pixelSize; ++x)
            {
                for (int y = 0; y < Height * pixelSize; ++y)
                {
                    // Each dot becomes a pixelSize square: x / pixelSize maps a bitmap pixel back
                    // to its dot, and pixels of unset dots are left untouched.
                    if (Pixel[x/pixelSize, y/pixelSize])
                        bitmap.SetPixel(x, y, fontColor);
                }
            }

            return bitmap;
        }

        public bool[,] Pixel
        {
            get { return _pixel; }
        }
    }
}
