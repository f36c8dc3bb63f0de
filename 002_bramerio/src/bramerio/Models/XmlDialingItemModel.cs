/*
 * Describes one country entry in a Country XML element. Each property maps to one named child
 * element, and the class only stores the strings.
 */
using System.Xml.Serialization;

namespace bramerio
{
  [XmlType(TypeName = "Country")]
  public class XmlDialingItemModel
  {
    private string countryName;
    private string abbreviation;
    private string chineseName;
    /// <summary>
    /// The codes are kept as strings, so their exact text survives an XML round trip and nothing is
    /// parsed as a number.
    /// </summary>
    private string numberCode;
    /// <summary>
    /// Unlike the other four values, a null dialing code is still written by XmlSerializer, as an
    /// empty element marked xsi:nil="true".
    /// </summary>
    private string dialingCode;

    /// <summary>
    /// 获取或设置名称
    /// </summary>
    [XmlElement(ElementName = "Country_name", IsNullable = false)]
    public string CountryName
    {
      get
      {
        return this.countryName;
      }
      set
      {
        this.countryName = value;
      }
    }

    /// <summary>
    /// 获取或设置简写
    /// </summary>
    [XmlElement(ElementName = "Code", IsNullable = false)]
    public string Abbreviation
    {
      get
      {
        return this.abbreviation;
      }
      set
      {
        this.abbreviation = value;
      }
    }

    /// <summary>
    /// 获取或设置中文名称
    /// </summary>
    [XmlElement(ElementName = "Country_name_CN", IsNullable = false)]
    public string ChineseName
    {
      get
      {
        return this.chineseName;
      }
      set
      {
        this.chineseName = value;
      }
    }

    /// <summary>
    /// 获取或设置数字号码
    /// </summary>
    [XmlElement(ElementName = "NumberCode", IsNullable = false)]
    public string NumberCode
    {
      get
      {
        return this.numberCode;
      }
      set
      {
        this.numberCode = value;
      }
    }

    /// <summary>
    /// 获取或设置区号
    /// </summary>
    [XmlElement(ElementName = "DialingCode", IsNullable = true)]
    public string DialingCode
    {
      get
      {
        return this.dialingCode;
      }
      set
      {
        this.dialingCode = value;
      }
    }
  }
}
