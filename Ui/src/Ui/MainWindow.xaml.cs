/*
 * Code-behind for the main WPF window; construction only loads its XAML layout.
 */
using System.Resources;

namespace Ui;

using System.Windows;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
