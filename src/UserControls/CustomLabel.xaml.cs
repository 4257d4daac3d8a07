/*
 * Backs a user control whose SetText dependency property also raises PropertyChanged, and which
 * binds its own XAML to itself by setting DataContext to this before InitializeComponent loads the
 * markup.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Notifications;

namespace MediaConverterPCApp.UserControls
{
    /// <summary>
    /// Interaction logic for CustomLabel.xaml
    /// </summary>
    public partial class CustomLabel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered as SetText to match the wrapper; with empty metadata the text starts as null.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("SetText", typeof(string), typeof(CustomLabel), new PropertyMetadata());

        public event PropertyChangedEventHandler PropertyChanged;

        public string SetText
        {
            get => (string)GetValue(TextProperty);
            set
            {
				// Ordinal comparison skips the store and the event when the text is unchanged.
				if (string.Equals(SetText, value, StringComparison.Ordinal))
				{
					return;
				}

				SetValue(TextProperty, value);

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(SetText)));
            }
        }

        public CustomLabel()
        {
            DataContext = this;
            InitializeComponent();
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
