// Plain stand-in for the Pilot theme assemblies (Ascon.Pilot.Theme, Ascon.Pilot.Theme.Controls),
// written from the plug-in's calls only: the client's dialog window and its icons (blank here).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ascon.Pilot.Theme
{
    public class Icons
    {
        public static Icons Instance { get; } = new Icons();

        public ImageSource WarningIcon { get; } = Blank();

        public ImageSource InfoIcon { get; } = Blank();

        private static ImageSource Blank() => BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
    }
}

namespace Ascon.Pilot.Theme.Controls
{
    public class DialogWindow : Window
    {
    }
}
