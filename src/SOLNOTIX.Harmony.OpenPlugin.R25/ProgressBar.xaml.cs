using System.Windows;
using System.Windows.Controls;

namespace SOLNOTIX.Harmony.OpenPlugin.R25
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : Window
    {
        /// <summary>
        /// Window content is defined in ProgressBar.xaml and loaded by InitializeComponent.
        /// </summary>
        public ProgressBar()
        {
            InitializeComponent();
        }
    }
}
