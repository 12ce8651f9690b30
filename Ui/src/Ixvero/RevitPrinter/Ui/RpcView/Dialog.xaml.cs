/*
 * Shows a list of client entries in a modal, always-on-top window and returns the entry the user
 * clicks. The constructor copies the given models into an observable collection, binds it to the
 * list view and hooks the selection handler. Show puts this control into the window, blocks in
 * ShowDialog and then returns whatever the handler stored. The handler records the first newly
 * selected item and closes the hosting window, so one click ends the dialog. DialogModel turns a
 * port number into a display name and image.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.Resources;

namespace Ixvero.RevitPrinter.Ui.RpcView
{
    /// <summary>
    /// Логика взаимодействия для Dialog.xaml
    /// </summary>
    public partial class Dialog : UserControl
    {
        /// <summary>
        /// Null until a selection arrives. Show returns it unchanged, so it stays null when the
        /// window is closed without picking anything.
        /// </summary>
        private DialogModel selected;

        /// <summary>
        /// Built together with the control and reused by Show. Its size is fixed at 450 by 300 and
        /// it cannot be resized.
        /// </summary>
        private readonly Window _pureWindow = new Window
        {
            Topmost = true,
            Width = 450,
            Height = 300,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize
        };


        public Dialog(IEnumerable<DialogModel> pilotService)
        {
            InitializeComponent();
            DialogModels = new ObservableCollection<DialogModel>(pilotService);

            ListViewClientType.ItemsSource = DialogModels;
            ListViewClientType.SelectionChanged += ListViewClientType_SelectionChanged;
        }

        public ObservableCollection<DialogModel> DialogModels { get; set; }


        public DialogModel Show()
        {
            _pureWindow.Content = this;
            _pureWindow.ShowDialog();
            return selected;
        }

        private void ListViewClientType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is only cleared. The stored choice is then
            // left as it was, yet the window below still closes.
            if (e.AddedItems.Count != 0)
            {
                selected = e.AddedItems[0] as DialogModel;
            }

            (Parent as Window)?.Close();
        }
    }
    public class DialogModel
    {
        public DialogModel(int port)
        {
            // ToClientType never yields an unknown type, because unmatched ports fall back to Ice.
            // For example, port 48155 gives the Bim image and name, while port 1 gives the Ice
            // entry.
            switch (ToClientType(port))
            {
                case ClientType.Ice:
                    Image = Images.PilotIceImage;
                    FullName = "Pilot-Ice";
                    break;
                case ClientType.IceEnterprise:
                    Image = Images.PilotIceEnterpriseImage;
                    FullName = "Pilot-ice Enterprise";
                    break;
                case ClientType.ThreeDStorage:
                    Image = Images.PilotIceImage;
                    FullName = "Pilot-ice ThreeDStorage";
                    break;
                case ClientType.Ecm:
                    Image = Images.PilotIceImage;
                    FullName = "Pilot-ice Ecm";
                    break;
                case ClientType.Bim:
                    Image = Images.PilotIceBimImage;
                    FullName = "Pilot-ice Bim";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Keeps the raw value passed in, even when it was not one of the mapped ports.
            Port = port;
        }

        public string FullName { get; set; }

        public ImageSource Image { get; set; }

        public int Port { get; }

        private ClientType ToClientType(int port)
        {
            switch (port)
            {
                case 48151: return ClientType.Ice;
                case 48152: return ClientType.IceEnterprise;
                case 48153: return ClientType.ThreeDStorage;
                case 48154: return ClientType.Ecm;
                case 48155: return ClientType.Bim;
                default:
                    return ClientType.Ice;
            }
        }
    }
}
