/*
 * Holds the country entries of a List_Country XML document, as read or written by XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace bramerio
{
  [XmlType(TypeName = "List_Country")]
  public class XmlDialingItemListModel
  {
    private List<XmlDialingItemModel> dialingItemList;

    /// <summary>
    /// Each repeated Country child element becomes one list entry, with no extra wrapping element
    /// around them.
    /// </summary>
    [XmlElement(ElementName = "Country", IsNullable = false)]
    public List<XmlDialingItemModel> DialingItemList
    {
      get
      {
        return this.dialingItemList;
      }
      set
      {
        this.dialingItemList = value;
      }
    }
  }
}
