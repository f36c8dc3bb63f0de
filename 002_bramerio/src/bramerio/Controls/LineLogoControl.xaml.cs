/*
 * A user control whose code-behind only loads its XAML and defines one dependency property, Type.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace bramerio
{
    public partial class LineLogoControl : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so it can be bound or styled, defaulting to
        /// LineType.MovieAuto.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            "Type",
            typeof(LineType),
            typeof(LineLogoControl),
            new PropertyMetadata(LineType.MovieAuto)
        );

        public LineType Type
        {
            get { return (LineType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public LineLogoControl()
        {
            InitializeComponent();
        }
    }
}
