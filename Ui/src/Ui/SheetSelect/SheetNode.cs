/*
 * Models the tree shown in the sheet picker, where each Node carries a title, a kind, an icon, an
 * optional sheet payload and child nodes. Checking a node cascades the same value down through all
 * of its descendants. Assigning the kind also picks the icon, and the constructor goes through
 * that path, so every node has an image from creation.
 */
namespace Ui.SheetSelect {
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using Ixvero.RevitPrinter.Contracts;
    using Ixvero.RevitPrinter.Resources;
    using Ixvero.RevitPrinter.UiLib;

    public class Node : NotifyPropertyChangedBase {
        private bool _isChecked;

        private bool _isExpanded;

        /// <summary>
        /// Nodes start visible, so filtering has to hide them explicitly.
        /// </summary>
        private bool _isVisible = true;

        private NodeType _type;

        public Node(string title, NodeType type, SheetParseResponse sheet = null) {
            SubNodes = new ObservableCollection<Node>();
            Title = title;
            Type = type;
            Sheet = sheet;
        }

        public BitmapImage Image { get; set; }

        /// <summary>
        /// Assigning a value pushes it into each child, and each child's setter pushes it further
        /// down, so the whole subtree ends up with the same state. The parent is not recalculated
        /// when a child changes.
        /// </summary>
        public bool IsChecked {
            get => _isChecked;
            set {
                if (SubNodes.Any()) {
                    foreach (var subNode in SubNodes) {
                        subNode.IsChecked = value;
                    }
                }

                // The children are updated before this node's own field is stored.
                SetField(ref _isChecked, value);
            }
        }

        public bool IsExpanded {
            get => _isExpanded;
            set => SetField(ref _isExpanded, value);
        }

        public bool IsVisible {
            // Head nodes always report visible; the stored flag is still written but ignored for
            // them.
            get => Type == NodeType.Head || _isVisible;
            set => SetField(ref _isVisible, value);
        }

        public SheetParseResponse Sheet { get; set; }

        public ObservableCollection<Node> SubNodes { get; set; }

        public string Title { get; set; }

        public NodeType Type {
            get => _type;

            // Picks the icon from the new kind: only TitleBlock gets the file image, and Folder,
            // Head and Sheet all keep the folder image.
            set {
                _type = value;

                var currentImage = FolderImage;

                switch (value) {
                    case NodeType.TitleBlock:
                        currentImage = SheetImage;
                        break;
                    case NodeType.Folder:
                        break;
                    case NodeType.Head:
                        break;
                    case NodeType.Sheet:
                        break;
                }

                Image = currentImage;
            }
        }

        public Node Parent { get; set; }

        private static BitmapImage FolderImage { get; } = Images.FolderImage;

        private static BitmapImage SheetImage { get; } = Images.FileImage;

        /// <summary>
        /// Sheet and TitleBlock count as leaf entries here, while Folder and Head do not.
        /// </summary>
        internal bool IsSheetOrTitleBlock() =>
            Type == NodeType.TitleBlock || Type == NodeType.Sheet;
    }

    public enum NodeType {
        Folder,
        TitleBlock,
        Head,
        Sheet,
    }
}
