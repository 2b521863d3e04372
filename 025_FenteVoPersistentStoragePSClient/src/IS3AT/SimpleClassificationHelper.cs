using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  ///   Provides methods to deliver an instance of <see cref="SimpleClassification" />
  ///   based on classification definition stored in XML within the database.
  /// </summary>
  public class SimpleClassificationHelper : BaseHelperClass
  {
    #region Constructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="SimpleClassificationHelper" /> class.
    /// </summary>
    public SimpleClassificationHelper()
    {
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    ///   Gets the type of the data.
    /// </summary>
    /// <value>
    ///   The type of the data.
    /// </value>
    protected override CoreObjectType DataType => CoreObjectType.SimpleClassificationFile;

    #endregion Properties

    #region Public methods

    /// <summary>
    ///   Gets the simple classification by simple classification key name.
    /// </summary>
    /// <param name="classificationKeyName">Name of the key of simple classification.</param>
    /// <returns>
    ///   Instance of <see cref="SimpleClassification" /> or null,
    ///   if classification XML file doesn't exists.
    /// </returns>
    public SimpleClassification GetClassification(string classificationKeyName)
    {
      // Reset last error
      XmlError = null;

      // Null means either the file is missing or it could not be decoded and parsed; only the
      // second case sets XmlError.
      var xmlDoc = GetXmlFromPS(classificationKeyName);
      if (xmlDoc != null)
      {
        // Schema validation runs before parsing, so the parser only sees structurally valid files.
        // Semantic rules such as unique ids are checked in SimpleClassification.
        if (ValidateByXsd(xmlDoc))
        {
          try
          {
            return new SimpleClassification(xmlDoc);
          }
          catch (Exception e)
          {
            // Errors from the semantic checks are turned into a null result with the message kept
            // in XmlError.
            XmlError = e.Message;
          }
        }
      }

      return null;
    }

    #endregion Public methods

    #region Help methods

    /// <summary>
    ///   Validates the passed XML document by XSD scheme.
    /// </summary>
    /// <param name="xmlDoc">The XML document.</param>
    /// <returns>true if file match the XSD.</returns>
    /// <remarks>
    ///   The error is available in XmlError property.
    /// </remarks>
    private bool ValidateByXsd(XDocument xmlDoc)
    {
      var schemas = new XmlSchemaSet();
      // The schema is rebuilt from resources on every call and added with no target namespace.
      schemas.Add("", XmlReader.Create(new StringReader(Resources.SimpleClassificationSchema)));

      bool validate = true;
      // Validation continues past the first error, so XmlError keeps the last message reported.
      xmlDoc.Validate(schemas, (o, e) =>
      {
        XmlError = e.Message;
        validate = false;
      });

      return validate;
    }

    /// <summary>
    ///   Gets the XML document created from classification file.
    /// </summary>
    /// <param name="classificationKeyName">Name of the key of simple classification.</param>
    /// <returns>
    ///   XML document with info about the simple classification.
    ///   <para>null if the database table doesn't contains such file.</para>
    /// </returns>
    private XDocument GetXmlFromPS(string classificationKeyName)
    {
      var xmlData = GetFieldDataByClassificationKey(classificationKeyName);
      if (xmlData != null)
      {
        try
        {
          // Stored bytes are assumed to be UTF-8.
          var xmlString = Encoding.UTF8.GetString(xmlData);
          using (StringReader sr = new StringReader(xmlString))
          {
            return XDocument.Load(sr);
          }
        }
        catch (Exception e)
        {
          XmlError = e.Message;
        }
      }

      return null;
    }

    /// <summary>
    ///   Gets the field data by guid of the simple classification.
    /// </summary>
    /// <param name="classificationKeyName">Name of the key of simple classification.</param>
    /// <returns>
    ///   return null if the database table doesn't contains such file.
    /// </returns>
    private byte[] GetFieldDataByClassificationKey(string classificationKeyName)
    {
      // Find the configuration file by its key name within the simple classification files group
      Func<ConfFileDto, bool> selectExpression =
        p => p.KeyName == classificationKeyName && p.GroupConfFiles == "SimpleClassificationFiles";
      byte[] data;
      // The return value is ignored; data is expected to stay null when no file is found.
      GetOneItem(selectExpression, out data, PSClient);
      return data;
    }

    #endregion Help methods

    /// <summary>
    /// last exception error message from parsing an XML containing from Persitent Storage
    /// </summary>
    public string XmlError { get; private set; }

    #region Static Access

    private static readonly SimpleClassificationHelper Instance = new SimpleClassificationHelper();

    /// <summary>
    ///   Returns HelperClass singleton instance..
    /// </summary>
    /// <returns>HelperClass singleton instance.</returns>
    public static SimpleClassificationHelper GetInstance()
    {
      return Instance;
    }

    #endregion Static Access
  }
}
