// Stand-in for the property grid of DenisVuyka.Controls.PropertyGrid and of
// System.Windows.Controls.WpfPropertyGrid, which no package registry serves. It shows one row per
// browsable property of SelectedObject, ordered by category: the property's display name and an
// editor bound two-way to it (a CheckBox for bool, a ComboBox of the values for an enum, a TextBox
// otherwise). Both stub projects compile this one file, each under its own namespace.
#if WPF_PROPERTY_GRID
namespace System.Windows.Controls.WpfPropertyGrid
#else
namespace DenisVuyka.Controls.PropertyGrid
#endif
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class PropertyGrid : UserControl
    {
        private object selectedObject;

        public object SelectedObject
        {
            get { return selectedObject; }
            set
            {
                selectedObject = value;
                Content = BuildRows(value);
            }
        }

        private static UIElement BuildRows(object target)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            if (target == null)
                return grid;

            var properties = TypeDescriptor.GetProperties(target).Cast<PropertyDescriptor>()
                                           .Where(p => p.IsBrowsable)
                                           .OrderBy(p => p.Category)
                                           .ThenBy(p => p.DisplayName);
            foreach (var property in properties)
            {
                var row = grid.RowDefinitions.Count;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var label = new TextBlock { Text = property.DisplayName, ToolTip = property.Description, Margin = new Thickness(2) };
                Grid.SetRow(label, row);
                grid.Children.Add(label);

                var editor = MakeEditor(target, property);
                Grid.SetRow(editor, row);
                Grid.SetColumn(editor, 1);
                grid.Children.Add(editor);
            }

            return new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private static FrameworkElement MakeEditor(object target, PropertyDescriptor property)
        {
            var binding = new Binding(property.Name)
            {
                Source = target,
                Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay
            };

            FrameworkElement editor;
            DependencyProperty bound;
            if (property.PropertyType == typeof(bool))
            {
                editor = new CheckBox();
                bound = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
            }
            else if (property.PropertyType.IsEnum)
            {
                editor = new ComboBox { ItemsSource = Enum.GetValues(property.PropertyType) };
                bound = System.Windows.Controls.Primitives.Selector.SelectedItemProperty;
            }
            else
            {
                editor = new TextBox();
                bound = TextBox.TextProperty;
            }

            editor.Margin = new Thickness(2);
            editor.IsEnabled = !property.IsReadOnly;
            editor.SetBinding(bound, binding);
            return editor;
        }
    }
}
