/*
 * Describes one icon entry of the supported-icons table and turns it into images. The entry holds
 * only a code, an offset and length into the icon pixel data kept by the icons-definition table,
 * and a width and height. Pixel copies that slice and unpacks it into a grid of bools, and
 * GetBitmap paints the grid. Image and ImageInverted cache either a picture supplied through the
 * parent's LocalIcon request or a painted fallback. The parent table creates items through its
 * item factory, and ReadFromStream or ReadFromXml must fill an item before any image is asked for.
 */
using System;
using System.IO;
using FenteVo.NanoEdit.Configuration;
using System.Xml;
using System.Drawing;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgSupportedIcon : ICfgSubTableItem
    {
        /// <summary>
        /// Icon dimensions in pixels, one byte each, so at most 255 by 255.
        /// </summary>
        public struct IconSize
        {
            public byte X;
            public byte Y;

            public IconSize(byte x, byte y)
            {
                this.X = x;
                this.Y = y;
            }

            public override string ToString()
            {
                return string.Format("[{0}, {1}]", X, Y); 
            }
        }

        private CfgSupportedIcons parent;
        private ushort code;
        private ushort offset;
        private byte length;
        /// <summary>
        /// Kept as a mutable struct field so the readers can set size.X and size.Y in place; the
        /// Size property returns a copy, and assignments through it would not compile.
        /// </summary>
        private IconSize size;
        /// <summary>
        /// Caches built on first use and never reset, so later changes to the source data or to the
        /// GetLocalIcon handler are not seen once an image is stored.
        /// </summary>
        private Image image;
        private Image imageInverted;
        private bool[,] pixel;

        public CfgSupportedIcon(CfgSupportedIcons parent)
        {
            this.parent = parent;
            size = new IconSize(0, 0);
        }

        /// <summary>
        /// Color of icon.
        /// </summary>
        public static Color Color
        {
            get
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// Color of icon, inverted.
        /// </summary>
        public static Color ColorInverted
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Returns icon bitmap.
        /// </summary>
        /// <param name="color">Image color.</param>
        /// <param name="pixelSize">Pixel size.</param>
        /// <param name="inverted">True for white background with black image. False for black background with white image.</param>
        /// <returns>Icon bitmap.</returns>
        public Bitmap GetBitmap(Color color, int pixelSize, bool inverted)
        {
            // Returns null when either dimension or the pixel size is zero, so callers must handle
            // a missing bitmap.
            if (Size.X == 0 || Size.Y == 0 || pixelSize == 0)
            {
                return null;
            }
            // Each icon pixel becomes a pixelSize square; e.g. an 8 by 8 icon at pixelSize 2 gives
            // a 16 by 16 bitmap, and pixel (3,1) fills the 2 by 2 square at (6,2).
            Bitmap Bmp = new Bitmap(pixelSize * size.X, pixelSize * size.Y);
            Graphics g = Graphics.FromImage(Bmp);
            Brush BmpBrush = new SolidBrush(color);
            Rectangle r = new Rectangle(0, 0, pixelSize, pixelSize);
            for (int y = 0; y < Size.Y; y++)
            {
                for (int x = 0; x < Size.X; x++)
                {
                    // XOR with inverted paints the set pixels when inverted is false and the clear
                    // pixels when it is true; squares not painted are left as the new bitmap had
                    // them.
                    if (Pixel[x, y] ^ inverted)
                    {
                        r.X = x * pixelSize;
                        r.Y = y * pixelSize;
                        g.FillRectangle(BmpBrush, r);
                    }
                }
            }
            g.Dispose();
            return Bmp;
        }

        /// <summary>
        /// Returns icon bitmap.
        /// </summary>
        /// <param name="pixelSize">Size of pixel in bitmap.</param>
        /// <returns>Bitmap.</returns>
        public Bitmap GetBitmap(int pixelSize = 1)
        {
            return GetBitmap(Color, pixelSize, false);
        }

        /// <summary>
        /// Returns icon bitmap with pixelSize.
        /// </summary>
        /// <param name="pixelSize">Size of pixel in bitmap.</param>
        /// <returns></returns>
        public Bitmap GetBitmapInverted(int pixelSize = 1)
        {
            // Uses the same pixel selection as GetBitmap and differs only in drawing with
            // ColorInverted.
            return GetBitmap(ColorInverted, pixelSize, false);
        }

        /// <summary>
        /// Reads supported icon from memory stream.
        /// </summary>
        /// <param name="stream">Memory stream.</param>
        public void ReadFromStream(MemoryStream stream)
        {
            // The entry is eight bytes: code and offset as little-endian UInt16, the length byte,
            // one byte read and discarded, then width and height.
            BinaryReader Reader = new BinaryReader(stream);

            // Read configuration data:
            code = Reader.ReadUInt16();
            offset = Reader.ReadUInt16();
            length = Reader.ReadByte();
            // This byte is skipped; its value is not kept, and SaveToXml has no attribute for it.
            Reader.ReadByte();
            size.X = Reader.ReadByte();
            size.Y = Reader.ReadByte();
        }

        public void SaveToStream(MemoryStream stream)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Reads icon from XML node.
        /// </summary>
        /// <param name="Node">XML node.</param>
        public void ReadFromXml(XmlNode node)
        {
            // Attribute names mirror SaveToXml; a missing attribute makes the indexer return null,
            // and the .Value access then throws.
            code = XmlConvert.ToUInt16(node.Attributes["Code"].Value);
            offset = XmlConvert.ToUInt16(node.Attributes["Offset"].Value);
            length = XmlConvert.ToByte(node.Attributes["Length"].Value);
            size.X = XmlConvert.ToByte(node.Attributes["SizeX"].Value);
            size.Y = XmlConvert.ToByte(node.Attributes["SizeY"].Value);
        }

        /// <summary>
        /// Saves icon to XML object.
        /// </summary>
        /// <param name="Writer">XML object.</param>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("SupportedIcon");
            writer.WriteAttributeString("Code", XmlConvert.ToString(Code));
            writer.WriteAttributeString("Offset", XmlConvert.ToString(Offset));
            writer.WriteAttributeString("Length", XmlConvert.ToString(Length));
            writer.WriteAttributeString("SizeX", XmlConvert.ToString(Size.X));
            writer.WriteAttributeString("SizeY", XmlConvert.ToString(Size.Y));           
            writer.WriteEndElement();
        }

        public ushort Code
        {
            get
            {
                return code;
            }
        }

        public ushort Offset
        {
            get
            {
                return offset;
            }
        }

        public byte Length
        {
            get
            {
                return length;
            }
        }

        public IconSize Size
        {
            get
            {
                return size;
            }
        }

        public Image Image
        {
            get
            {
                if (image == null)
                {
                    // LocalIcon raises the parent's GetLocalIcon event, and an image supplied by a
                    // handler takes priority over the configuration pixels.
                    Image LocalImage = parent.LocalIcon(Code);
                    if (LocalImage != null)
                    {
                        image = LocalImage;
                    }
                    else
                    {
                        // The fallback renders the configuration pixels at two bitmap pixels per
                        // icon pixel; a null result for a zero size is not cached, so the lookup
                        // repeats on the next call.
                        image = GetBitmap(2);
                    }
                }
                return image;
            }
        }

        public Image ImageInverted
        {
            get
            {
                if (imageInverted == null)
                {
                    // Asks for the inverted variant, then falls back to GetBitmapInverted at pixel
                    // size 2.
                    Image LocalImage = parent.LocalIcon(Code, true);
                    if (LocalImage != null)
                    {
                        imageInverted = LocalImage;
                    }
                    else
                    {
                        imageInverted = GetBitmapInverted(2);
                    }
                }
                return imageInverted;
            }
        }

        public bool[,] Pixel
        {
            get
            {
                if (pixel == null)
                {
                    // Copies Length bytes starting at Offset out of the shared icon data of the
                    // icons-definition table; that table must be supported, or IconsDefinition is
                    // null.
                    byte[] bits = new byte[Length];
                    Array.Copy(Cfg.SubTables.IconsDefinition.Icons, Offset, bits, 0, Length);
                    pixel = new bool[Size.X, Size.Y];

                    int y;
                    int position = 0;
                    // Bytes are stored in pages of eight rows: each byte is one column of a page,
                    // with bit 0 at the top. E.g. a 5 by 12 icon has two pages; bytes 0-4 fill
                    // rows 0-7, and bytes 5-9 fill rows 8-11 from their bits 0-3, so Length must
                    // be at least 10.
                    for (int yMajor = 0; yMajor < Math.Ceiling((decimal)Size.Y / 8); yMajor++)
                    {
                        for (int x = 0; x < Size.X; x++)
                        {
                            for (int yMinor = 0; yMinor < 8; yMinor++)
                            {
                                y = 8 * yMajor + yMinor;
                                if (y >= Size.Y)
                                {
                                    // Skips the unused high bits of the last page; position still
                                    // advances once per column below.
                                    break;
                                }
                                pixel[x, y] = ((bits[position] >> yMinor) & 0x01) > 0;
                            }
                            position++;
                        }
                    }
                }
                return pixel;
            }
        }

        public InteliNanoCfg Cfg
        {
            get
            {
                return parent.Cfg;
            }
        }
    }
}
