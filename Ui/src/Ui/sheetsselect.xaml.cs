/*
 * Code-behind for a WPF user control; it adds no behavior beyond loading its XAML.
 */
namespace Ui;

using Ixvero.RevitPrinter.Contracts;
using System.Runtime.ExceptionServices;
using Ixvero.RevitPrinter.UiLib;

/// <summary>
/// Interaction logic for SheetsSelect.xaml
/// </summary>
public partial class SheetsSelect : System.Windows.Controls.UserControl
{
    public SheetsSelect()
    {
        // Builds the XAML-declared elements; named child fields stay null until this runs.
        InitializeComponent();
    }
}
