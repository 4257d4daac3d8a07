using System.Windows;
using System.Windows.Controls;

namespace MediaConverterPCApp.Windows
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        /// <summary>
        /// Builds the window from its XAML; the two labels are left empty here.
        /// </summary>
        public About()
        {
            InitializeComponent();
        }
    }
}
