using System.Windows;
using System.Windows.Input;

namespace bramerio
{
    /// <summary>
    /// 在XAML中把元素的 Loaded / Unloaded 事件交给视图模型的命令
    /// </summary>
    public static class EventCommand
    {
        public static readonly DependencyProperty LoadedProperty = DependencyProperty.RegisterAttached(
            "Loaded", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null, OnLoadedChanged));

        public static readonly DependencyProperty UnloadedProperty = DependencyProperty.RegisterAttached(
            "Unloaded", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null, OnUnloadedChanged));

        public static readonly DependencyProperty ParameterProperty = DependencyProperty.RegisterAttached(
            "Parameter", typeof(object), typeof(EventCommand), new PropertyMetadata(null));

        public static ICommand GetLoaded(DependencyObject d) => (ICommand)d.GetValue(LoadedProperty);
        public static void SetLoaded(DependencyObject d, ICommand value) => d.SetValue(LoadedProperty, value);
        public static ICommand GetUnloaded(DependencyObject d) => (ICommand)d.GetValue(UnloadedProperty);
        public static void SetUnloaded(DependencyObject d, ICommand value) => d.SetValue(UnloadedProperty, value);
        public static object GetParameter(DependencyObject d) => d.GetValue(ParameterProperty);
        public static void SetParameter(DependencyObject d, object value) => d.SetValue(ParameterProperty, value);

        private static void OnLoadedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null && d is FrameworkElement element)
            {
                element.Loaded += (sender, args) => Execute(GetLoaded(element), element);
            }
        }

        private static void OnUnloadedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null && d is FrameworkElement element)
            {
                element.Unloaded += (sender, args) => Execute(GetUnloaded(element), element);
            }
        }

        private static void Execute(ICommand command, FrameworkElement element)
        {
            object parameter = GetParameter(element);
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
