/*
 * Holds one arbitrary object in the Data dependency property, which starts as null. It derives
 * from Freezable so that an instance declared as a resource can receive a binding and pass the
 * value on to elements that cannot reach it directly.
 */
namespace Ui.Tools {
    using System.Windows;

    public class BindingProxy : Freezable {
        public object Data {
            get {
                return GetValue(DataProperty);
            }
            set {
                SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Freezable needs this factory when it creates copies of the object.
        /// </summary>
        protected override Freezable CreateInstanceCore() {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty =
                DependencyProperty.Register("Data", typeof(object),
                typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
