using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a graphic font
    /// </summary>
    [Serializable]
    public class GraphicFontDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated
    {
        private readonly Version _currentVersion = new Version(1, 0);

        SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #region Properties

        /// <summary>
        ///   Gets or sets the code pages
        /// </summary>
        /// <value>
        ///   The code pages.
        /// </value>
        public List<Int32> CodePages { get; set; }

        /// <summary>
        /// Gets or sets the supp display list
        /// </summary>
        /// <value>The supp display list.</value>
        public List<int> SuppDisplays { get; set; }

        /// <summary>
        ///   Gets or sets the date of file creation
        /// </summary>
        /// <value>
        ///   The FD date created.
        /// </value>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        ///   Gets or sets size.
        /// </summary>
        /// <value>
        ///   The size.
        /// </value>
        public Int32 FontSize { get; set; }

        /// <summary>
        ///   Gets or sets the format version
        /// </summary>
        /// <value>
        ///   The format version.
        /// </value>
        public Version FormatVersion { get; set; }

        /// <summary>
        ///   Gets or sets the data version.
        /// </summary>
        /// <value>
        ///   The data version.
        /// </value>
        public Version DtoFdDataVersion { get; set; }

        /// <summary>
        ///   Gets the indication if DTO can be stored in DB as row
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be stored as row; otherwise, <c>false</c>.
        /// </value>
        public override bool CanBeAlone { get { return true; } }

        /// <summary>
        ///   Gets the maximum parent type.
        /// </summary>
        /// <value>
        ///   The maximum parent type.
        /// </value>
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        #endregion

        #region Construction

        /// <summary>
        ///   Constructor
        /// </summary>
        public GraphicFontDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="id">Item's Id</param>
        public GraphicFontDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor for deserialization.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public GraphicFontDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Init();

            // Only an exact 1.0 stream fills the fields; otherwise the Init defaults, including a
            // creation time of now, are kept.
            if (MyVersion == _currentVersion)
            {
                SuppDisplays = (List<int>)info.GetValue("SuppDisplays", typeof(List<int>));
                CodePages = (List<Int32>)info.GetValue("CodePages", typeof(List<Int32>));
                FdDateCreated = info.GetDateTime("FdDateCreated");
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
                FormatVersion = (Version)info.GetValue("FormatVersion", typeof(Version));
                FontSize = info.GetInt32("FontSize");
            }

            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Sets default values of properties
        /// </summary>
        private void Init()
        {
            CodePages = null;
            SuppDisplays = null;
            DtoFdDataVersion = null;
            FormatVersion = null;
            FontSize = 0x00;
            // The creation date defaults to the local time of construction, which also happens
            // during deserialization before the stored value is read.
            FdDateCreated = DateTime.Now;
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Updates the dto object
        /// </summary>
        /// <param name="inputItem"> Source DTO </param>
        /// <returns> True if update was success</returns>
        public override bool UpdateMe(object inputItem)
        {
            try
            {
                // An invalid cast or a null input is caught and reported as false.
                GraphicFontDto graphicFont = (GraphicFontDto)inputItem;

                // The lists are assigned by reference, not cloned.
                SuppDisplays = graphicFont.SuppDisplays;
                DtoFdDataVersion = graphicFont.DtoFdDataVersion;
                FdDateCreated = graphicFont.FdDateCreated;
                FormatVersion = graphicFont.FormatVersion;
                CodePages = graphicFont.CodePages;
                FontSize = graphicFont.FontSize;

                base.UpdateMe(graphicFont);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        ///   Gets the object data.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Every call writes all fields with no version gating, and base data is not written
            // here.
            info.AddValue("SuppDisplays", SuppDisplays);
            info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
            info.AddValue("FdDateCreated", FdDateCreated);
            info.AddValue("FormatVersion", FormatVersion);
            info.AddValue("CodePages", CodePages);
            info.AddValue("FontSize", FontSize);
        }

        #endregion
    }
}
