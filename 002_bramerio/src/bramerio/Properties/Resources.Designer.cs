using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace bramerio.Properties
{
  [CompilerGenerated]
  [DebuggerNonUserCode]
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  internal class Resources
  {
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(bramerio.Properties.Resources.resourceMan, null))
        {
          System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("bramerio.Properties.Resources", typeof(bramerio.Properties.Resources).Assembly);
          bramerio.Properties.Resources.resourceMan = resourceManager;
        }
        return bramerio.Properties.Resources.resourceMan;
      }
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static System.Globalization.CultureInfo Culture
    {
      get
      {
        return bramerio.Properties.Resources.resourceCulture;
      }
      set
      {
        bramerio.Properties.Resources.resourceCulture = value;
      }
    }
  }
}
