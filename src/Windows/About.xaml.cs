using System.Reflection;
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
        /// Builds the window from its XAML and fills the two labels with the program's name and
        /// version.
        /// </summary>
        public About()
        {
            InitializeComponent();
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            AppNameLabel.Content = assemblyName.Name;
            version_Label.Content = assemblyName.Version.ToString();
        }
    }
}
