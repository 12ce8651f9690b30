/*
 * Shows a modal message box in the Pilot theme. The control, with its title, text and icon, places
 * itself inside a topmost, centered, fixed-size dialog window and reports which of three buttons
 * was last clicked. Show blocks until that window closes.
 */
namespace Ixvero.RevitPrinter.PilotApp.Views
{
    using System.Windows;
    using System.Windows.Controls;

    using Ascon.Pilot.Theme;
    using Ascon.Pilot.Theme.Controls;

    public partial class CustomMessageBox : UserControl
    {
        private readonly DialogWindow _dialogWindow = new DialogWindow
                                     {
                                         Topmost = true,
                                            Width = 555,
                                            Height = 165,
                                            WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                            ResizeMode = ResizeMode.NoResize
                                     };

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        public CustomMessageBox(string title, string content, Icon icon)
        {
            InitializeComponent();
            TextBlockTitle.Text = title;
            TextBlockContent.Text = content;
            // Any value other than WarningIcon shows the info icon.
            ImageIcon.Source = icon == Icon.WarningIcon
                                   ? Icons.Instance.WarningIcon
                                   : Icons.Instance.InfoIcon;
        }

        /// <summary>
        /// Set only by the three button handlers; if none was clicked before the window closed, it
        /// keeps the enum's default value.
        /// </summary>
        private MessageBoxResult Result { get; set; }

        public MessageBoxResult Show()
        {
            // The window is created with the instance, and each call to Show puts this control in
            // as its content before showing it modally.
            _dialogWindow.Content = this;
            _dialogWindow.ShowDialog();
            return Result;
        }

        private void ButtonCreateNewDocument_OnClick(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.NewDocument;
        }

        private void ButtonSkip_OnClick(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Skip;
        }

        private void ButtonTryOnce_OnClick(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.TryOnce;
        }
    }
}
