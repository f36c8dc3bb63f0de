using System;

namespace bramerio
{
  public class PlaceOfOwnershipWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
  {
    private bool _contentLoaded;
    public PlaceOfOwnershipWindow()
    {
      this.InitializeComponent();
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
      {
        return;
      }
      this._contentLoaded = true;
      System.Uri resourceLocator = new System.Uri("PlaceOfOwnershipWindow.xaml", System.UriKind.Relative);
      System.Windows.Application.LoadComponent((object) this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
      this._contentLoaded = true;
    }
  }
}
