/*
 * Code-behind for a BasePage that, besides loading its XAML, answers one click by showing a fixed
 * help dialog through DialogManager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace bramerio {
    /// <summary>
    /// AccelerationPatternPage.xaml 的交互逻辑
    /// </summary>
    public partial class AccelerationPatternPage : BasePage {
        public AccelerationPatternPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a titled dialog with three numbered steps on filling an input-source mapping
        /// table; the steps live only in this literal, and the last argument is passed as null.
        /// </summary>
        private void HowToSelectModelClick(object sender, RoutedEventArgs e) {
            DialogManager.Show("常用线路使用流程", "使用常用线路除了已纯净的单模型要求外，还需做以下映射表的配置：\n\n1.通过到访达 /Library/Preferences 文件夹下搜索 com.apple.HIToolbox.plist 确定你的默认中文输入法的 InputSourceKind，共有3种，分别是 \"Keyboard Input Method (键盘输入方式)\", \"Keyboard Layout (键盘布局)\", \"Input Mode (输入方法)\"。\n\n2.搜索 Apple<SPACE>Global<SPACE>Domain 查看第一个“Keyboard Layout ID”整数值，这个整数值包含了国家地区和键盘布局信息，需要将其填入映射表的 { \"InputSourceID\": } 中。\n\n3.检查InputSourceKind字符串，他对应的是映射表中的 \"IconFilePath\", 需要映射表中的图标文件与系统的的图标文件至少有一个是相连的。如果发现这个字符串不在上述映射，请加群并且向我们汇报。", null);
        }

    }
}
