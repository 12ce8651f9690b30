/*
 * WPF user control code-behind whose constructor only builds the visual tree declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
    /// <summary>
    /// Interaction logic for SettingsUserControl.xaml
    /// </summary>
    public partial class SettingsUserControl : UserControl
    {
        public SettingsUserControl()
        {
            // Must run first, because named XAML elements stay null until it loads the markup.
            InitializeComponent();
        }
    }
}
