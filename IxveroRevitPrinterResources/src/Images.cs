/*
 * Holds pack URIs for image files embedded in an assembly named Resources, and a BitmapImage
 * loaded from each one. All members are static readonly, so each image is built once, when the
 * class is first used, and then shared by every caller.
 */
using System;
using System.Windows.Media.Imaging;

namespace Ixvero.RevitPrinter.Resources
{
    public class Images
    {
        /// <summary>
        /// The pack form names the application authority, then the assembly short name before
        /// ";component", then the file's path inside that assembly, so renaming or moving a file
        /// means changing its string here.
        /// </summary>
        public static readonly Uri File = new Uri(@"pack://application:,,,/Resources;component/Resources/file.png");
        public static readonly Uri Folder = new Uri(@"pack://application:,,,/Resources;component/Resources/folder.png");
        public static readonly Uri List16 = new Uri(@"pack://application:,,,/Resources;component/Resources/list16.png");
        public static readonly Uri List32 = new Uri(@"pack://application:,,,/Resources;component/Resources/list32.png");
        public static readonly Uri Minus = new Uri(@"pack://application:,,,/Resources;component/Resources/minus.png");

        public static readonly Uri Print16 =
            new Uri(@"pack://application:,,,/Resources;component/Resources/print16.png");

        public static readonly Uri Print32 =
            new Uri(@"pack://application:,,,/Resources;component/Resources/print32.png");

        public static readonly Uri PrintToPilot16 =
            new Uri(@"pack://application:,,,/Resources;component/Resources/printToPilot16.png");

        public static readonly Uri PrintToPilot32 =
            new Uri(@"pack://application:,,,/Resources;component/Resources/printToPilot32.png");

        /// <summary>
        /// These three icon entries point to .ico files, while the other entries point to .png
        /// files.
        /// </summary>
        public static readonly Uri PilotIce =
            new Uri(@"pack://application:,,,/Resources;component/Resources/Pilot-ice.ico");

        public static readonly Uri PilotIceEnterprise =
            new Uri(@"pack://application:,,,/Resources;component/Resources/Pilot-ice Enterprise.ico");

        public static readonly Uri PilotIceBim =
            new Uri(@"pack://application:,,,/Resources;component/Resources/Pilot-ice Bim.ico");

        /// <summary>
        /// Static initializers run in the order they are written, so the Uri fields must stay above
        /// these lines; moved below, each would still be null when its BitmapImage is made, and
        /// that constructor would throw.
        /// </summary>
        public static readonly BitmapImage FileImage = new BitmapImage(File);
        public static readonly BitmapImage FolderImage = new BitmapImage(Folder);
        public static readonly BitmapImage List16Image = new BitmapImage(List16);
        public static readonly BitmapImage List32Image = new BitmapImage(List32);
        public static readonly BitmapImage MinusImage = new BitmapImage(Minus);
        public static readonly BitmapImage Print16Image = new BitmapImage(Print16);
        public static readonly BitmapImage Print32Image = new BitmapImage(Print32);
        public static readonly BitmapImage PrintToPilot16Image = new BitmapImage(PrintToPilot16);
        public static readonly BitmapImage PrintToPilot32Image = new BitmapImage(PrintToPilot32);
        public static readonly BitmapImage PilotIceImage = new BitmapImage(PilotIce);
        public static readonly BitmapImage PilotIceEnterpriseImage = new BitmapImage(PilotIceEnterprise);
        /// <summary>
        /// These images are not frozen, so each belongs to the thread that first touched this
        /// class.
        /// </summary>
        public static readonly BitmapImage PilotIceBimImage = new BitmapImage(PilotIceBim);
    }
}
