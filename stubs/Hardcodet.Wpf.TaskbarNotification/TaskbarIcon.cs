// Stand-in for Hardcodet's TaskbarIcon: a WPF element, declared as a resource, that puts an icon in the
// notification area through WinForms' NotifyIcon, opens its WPF ContextMenu on a right click and runs its
// DoubleClickCommand on a double click. Its icon is the system's application icon (the product's art is missing).
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            "ToolTipText", typeof(string), typeof(TaskbarIcon), new PropertyMetadata(null, OnToolTipTextChanged));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
            "DoubleClickCommand", typeof(ICommand), typeof(TaskbarIcon), new PropertyMetadata(null));

        private readonly Forms.NotifyIcon _notifyIcon;

        public TaskbarIcon()
        {
            _notifyIcon = new Forms.NotifyIcon { Icon = SystemIcons.Application, Visible = true };
            _notifyIcon.MouseUp += OnMouseUp;
            _notifyIcon.MouseDoubleClick += OnMouseDoubleClick;
        }

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        private static void OnToolTipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var text = (string)e.NewValue ?? "";
            ((TaskbarIcon)d)._notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }

        private void OnMouseUp(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button != Forms.MouseButtons.Right || ContextMenu == null)
            {
                return;
            }
            ContextMenu.DataContext = DataContext;
            ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
        }

        private void OnMouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left && DoubleClickCommand != null && DoubleClickCommand.CanExecute(null))
            {
                DoubleClickCommand.Execute(null);
            }
        }

        public void Dispose()
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
