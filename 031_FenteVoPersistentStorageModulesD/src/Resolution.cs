/*
 * Stores a width and height pair together with its layout version through custom serialization.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Width and height of a display or font.
    /// </summary>
    [Serializable]
    public class Resolution : ISerializable
    {
        private static readonly Version CurrentItemVersion = new Version(1, 0);

        public uint Width { get; set; }

        public uint High { get; set; }

        public Resolution(uint width, uint high)
        {
            Width = width;
            High = high;
        }

        public Resolution(SerializationInfo info, StreamingContext context)
        {
            // On any version other than 1.0 both sides stay 0; for example, a stored 2.0 item
            // reads as 0 by 0.
            if ((Version)info.GetValue(ResolutionInfo.MyVersion, typeof(Version)) == CurrentItemVersion)
            {
                Width = info.GetUInt32(ResolutionInfo.Width);
                High = info.GetUInt32(ResolutionInfo.High);
            }
        }

        /// <inheritdoc />
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ResolutionInfo.Width, Width);
            info.AddValue(ResolutionInfo.High, High);
            // The version is written with the values so the reading constructor can check it
            // before taking them.
            info.AddValue(ResolutionInfo.MyVersion, CurrentItemVersion);
        }
    }
}
