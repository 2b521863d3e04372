/*
 * Builds an in-memory lookup of which groups each item belongs to, parsed once in the constructor
 * from a classification XML document. Only top-level elements named classificationFile are read:
 * the version attribute is parsed first, then each child descr element fills name-to-id tables for
 * groups and items, and each child classification element fills the item-to-groups map. Groups and
 * items may refer to their id directly or by a name from those tables, so a descr element must
 * come before any classification element that uses names. Violations such as duplicate ids,
 * unknown names or a second group for an item in disjoint mode throw, so a constructed instance is
 * always fully parsed. GetFirstGroup and GetGroups only read the finished map.
 */
using FenteVo.Cooperation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Xml.Linq;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  ///   Provides methods gettin descriptive information of simple classification items.
  /// </summary>
  /// <remarks>
  ///   The object stores descriptive information about simple classification for later identification.
  /// </remarks>
  public class SimpleClassification
  {
    #region Constants

    [SuppressMessage("SonarQube", "S1481:Unused local variables should be removed", Justification = "Field reserved for possible later or testing use")]
    private Version _classificationXmlVersion;

    /// <summary>
    ///   Stores all descriptors of groups found in XML.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private Dictionary<string, int> _groupDescrs;

    /// <summary>
    ///   Stores all finded groups.
    /// </summary>
    private HashSet<int> _groups;

    /// <summary>
    ///   Stores all descriptors of items found in XML.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private Dictionary<string, int> _itemDescrs;

    /// <summary>
    ///   Stores all finded items with matching groups.
    /// </summary>
    private Dictionary<int, List<int>> _itemsWithGroups;

    /// <summary>
    /// Top-level elements with any other name are skipped entirely, so a document without this root
    /// yields an empty object.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string RootElementName = "classificationFile";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string DescrElementName = "descr";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string GroupdescrElementName = "groupdescr";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string ItemdescrElementName = "itemdescr";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string ClassificationElementName = "classification";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string GroupElementName = "group";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string ItemElementName = "item";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string VersionAttrName = "version";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string IdAttrName = "id";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string NameAttrName = "name";

    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "IS3AT constant uses underscore")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Field value and purpose allows access in lowercase")]
    private const string DisjointAttrName = "disjoint";

    #endregion Constants

    #region Constuctors & destructors

    /// <summary>
    /// All parsing runs here, so any exception from the XML processing leaves the constructor and
    /// no instance is returned to the caller.
    /// </summary>
    internal SimpleClassification(XDocument xmlDoc)
    {
      ProcessXml(xmlDoc);
    }

    #endregion Constuctors & destructors

    #region Properties

    /// <summary>
    ///   Gets a value indicating whether [disjoint].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [disjoint]; otherwise, <c>false</c>.
    /// </value>
    public bool Disjoint { get; private set; }

    #endregion Properties

    #region Roots and descr  processing

    /// <summary>
    ///   Processes the XML.
    /// </summary>
    /// <param name="xmlDoc">The XML document.</param>
    private void ProcessXml(XDocument xmlDoc)
    {
      // Nodes() also returns comments and processing instructions, which the XElement cast below
      // turns into null and skips.
      foreach (var root in xmlDoc.Nodes())
      {
        var rootElement = root as XElement;
        if (rootElement != null && rootElement.Name == RootElementName)
        {
          // The root must carry a version attribute in a form Version.Parse accepts, otherwise
          // reading or parsing it throws before any children are processed.
          ReadVersionFromRootElement(rootElement);
          foreach (var child in rootElement.Nodes())
          {
            var element = child as XElement;
            if (element != null)
            {
              // For a namespaced element XName.ToString() gives "{namespace}name", so only
              // elements without a namespace match the case labels; unknown names fall through
              // silently.
              switch (element.Name.ToString())
              {
                case DescrElementName:
                  ProcessDescrElement(element);
                  break;

                // Names in group and item elements resolve only against descriptors stored by a
                // descr element that appeared earlier in document order.
                case ClassificationElementName:
                  ProcessClassificationElement(element);
                  break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    ///   Processes the classification element.
    /// </summary>
    /// <param name="classificationElement">The classification element.</param>
    private void ProcessClassificationElement(XElement classificationElement)
    {
      // Disjoint must be known before any group is processed, because ProcessItemElement decides
      // per item whether a second group is allowed.
      ReadDisjointFromClassificationElement(classificationElement);

      // Each classification element starts with fresh collections, so with several classification
      // elements only the last one's groups and items remain.
      _itemsWithGroups = new Dictionary<int, List<int>>();
      _groups = new HashSet<int>();

      foreach (var child in classificationElement.Nodes())
      {
        var element = child as XElement;
        if (element != null && element.Name == GroupElementName)
        {
          ProcessGroupElement(element);
        }
      }
    }

    private void ProcessGroupElement(XElement groupElement)
    {
      // The id comes from either the id or the name attribute; a second group with the same
      // resolved id, e.g. two groups both resolving to 3, throws here.
      var groupId = GetId(groupElement, this._groupDescrs);
      if (_groups.Contains(groupId))
      {
        throw new InvalidOperationException(string.Format(Resources.NotUniqueGroupIdentifier, groupId));
      }

      _groups.Add(groupId);
      // Only direct item children are processed, so nested or differently named elements under a
      // group are ignored.
      foreach (var child in groupElement.Nodes())
      {
        var element = child as XElement;
        if (element != null && element.Name == ItemElementName)
        {
          ProcessItemElement(element, groupId);
        }
      }
    }

    private void ProcessItemElement(XElement itemElement, int groupId)
    {
      var itemId = GetId(itemElement, this._itemDescrs);
      // In disjoint mode an item may appear once across all groups: item 7 in group 1 and again in
      // group 2 throws on the second occurrence.
      if (Disjoint)
      {
        //For each item in the collection only one group is added.
        if (_itemsWithGroups.ContainsKey(itemId))
        {
          throw new InvalidOperationException(string.Format(Resources.DisjointModeCorrupted, itemId));
        }

        _itemsWithGroups.Add(itemId, new List<int>() { groupId });
        return;
      }

      //An item can be in more groups
      if (!_itemsWithGroups.ContainsKey(itemId))
      {
        // The list is created with one entry, so every stored list is non-empty, which
        // GetFirstGroup relies on.
        _itemsWithGroups.Add(itemId, new List<int>() { groupId });
        return;
      }

      // In the non-disjoint case item 7 in groups 1 and 2 yields [1, 2], but listing item 7 twice
      // inside group 1 throws.
      if (_itemsWithGroups[itemId].Contains(groupId))
      {
        throw new InvalidOperationException(string.Format(Resources.SameMoreSameItemInGroup, itemId, groupId));
      }

      _itemsWithGroups[itemId].Add(groupId);
    }

    [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1100:DoNotPrefixCallsWithBaseUnlessLocalImplementationExists", Justification = "This.element must be used to selected right override method")]
    [SuppressMessage("Performance", "CA1805:Do not initialize unnecessarily", Justification = "Really reserved for possible without descr use")]
    private int GetId(XElement element, Dictionary<string, int> dict)
    {
      var idAttr = element.Attribute(IdAttrName);
      var nameAttr = element.Attribute(NameAttrName);
      // Exactly one of the two attributes must be present; having neither or both is rejected.
      if (idAttr == null && nameAttr == null || idAttr != null && nameAttr != null)
      {
        throw new InvalidFormatException(Resources.JustOneAttributeCanBeUsed);
      }

      if (nameAttr != null)
      {
        // A name is looked up in the descriptor table passed in, groups and items each using their
        // own table, so the same name can denote different ids for a group and for an item.
        if (dict.ContainsKey(nameAttr.Value))
        {
          return dict[nameAttr.Value];
        }

        throw new InvalidOperationException(string.Format(Resources.CanNotFindDescriptorByName, nameAttr.Value));
      }

      // Int32.Parse throws for values that are not integers or exceed the int range, and such
      // errors propagate out of the constructor.
      return Int32.Parse(idAttr.Value);
    }

    /// <summary>
    ///   Reads the disjoint attribute from classification element.
    /// </summary>
    /// <param name="classificationElement">The classification element.</param>
    private void ReadDisjointFromClassificationElement(XElement classificationElement)
    {
      var disjointAttr = classificationElement.Attribute(DisjointAttrName);
      if (disjointAttr != null)
      {
        // Only the exact string "1" enables disjoint mode; any other value, including "true",
        // leaves it off.
        Disjoint = disjointAttr.Value == "1";
        return;
      }

      //If the attribute does not exist, the item can have multiple groups
      Disjoint = false;
    }

    /// <summary>
    ///   Processes the descr element, fills the item and group descriptions.
    /// </summary>
    /// <param name="descrElement">The descr element.</param>
    private void ProcessDescrElement(XElement descrElement)
    {
      // Each descr element replaces both tables, so names from an earlier descr element are no
      // longer resolvable afterwards.
      _groupDescrs = new Dictionary<string, int>();
      _itemDescrs = new Dictionary<string, int>();

      foreach (var child in descrElement.Nodes())
      {
        var element = child as XElement;
        if (element != null)
        {
          switch (element.Name.ToString())
          {
            case GroupdescrElementName:
              StoreDescriptorToDictionary(_groupDescrs, element);
              break;

            case ItemdescrElementName:
              StoreDescriptorToDictionary(_itemDescrs, element);
              break;
          }
        }
      }
    }

    /// <summary>
    ///   Stores the descriptor to dictionary.
    /// </summary>
    /// <param name="dict">The dictionary to store.</param>
    /// <param name="element">The element with info about descriptor.</param>
    private void StoreDescriptorToDictionary(Dictionary<string, int> dict, XElement element)
    {
      // Both id and name attributes are required on a descriptor; a missing attribute makes
      // reading its Value throw.
      var id = Int32.Parse(element.Attribute(IdAttrName).Value);
      string name = element.Attribute(NameAttrName).Value;
      if (string.IsNullOrEmpty(name))
      {
        throw new InvalidFormatException(Resources.NameNotNullOrEmpty);
      }

      // Within one table both the name and the id must be unique, so two descriptors sharing id 5
      // under different names are rejected just like a repeated name.
      if (dict.ContainsKey(name) || dict.ContainsValue(id))
      {
        throw new InvalidOperationException(Resources.NameOrIdalreadyExist);
      }

      dict.Add(name, id);
    }

    /// <summary>
    ///   Reads the version from root element.
    /// </summary>
    /// <param name="rootElement">The root element with version attribute.</param>
    [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Resharper issue about legacy code")]
    private void ReadVersionFromRootElement(XElement rootElement)
    {
      var versionAttr = rootElement.Attribute(VersionAttrName);
      // Version.Parse expects dotted numeric parts such as "1.0" and throws on other formats.
      _classificationXmlVersion = Version.Parse(versionAttr.Value);
    }

    #endregion Roots and descr processing

    #region Public Methods

    /// <summary>
    ///   Gets returns the first group matching the specified item.
    /// </summary>
    /// <param name="itemId">Item identifier.</param>
    public int? GetFirstGroup(int itemId)
    {
      // The lookup needs a processed classification element, since the map is created only in
      // ProcessClassificationElement.
      if (_itemsWithGroups.ContainsKey(itemId))
      {
        // Index 0 is the group from the first group element in document order that listed this
        // item.
        return _itemsWithGroups[itemId][0];
      }

      return null;
    }

    /// <summary>
    ///   Gets the list of groups matching the specified item.
    /// </summary>
    /// <param name="itemId">Item identifier.</param>
    public List<int> GetGroups(int itemId)
    {
      // Returns null for an item found in no group, and otherwise the stored list itself, so
      // changes made by the caller alter this object's data.
      if (_itemsWithGroups.ContainsKey(itemId))
      {
        return _itemsWithGroups[itemId];
      }

      return null;
    }

    #endregion Public Methods
  }
}
