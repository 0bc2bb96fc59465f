using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelneTra
{
    /// <summary>
    /// Shows the items of ItemsSource as toggle buttons of which one at a time is selected.
    /// </summary>
    public partial class SelectionPanel : UserControl
    {
        private const int NOT_SELECTED = -1;
        private object selectedItem;

        /// <summary>
        /// Raised whenever the selection changes: when the user picks another item and when
        /// SelectedItem or SelectedValue is set to another one.
        /// </summary>
        public event RoutedEventHandler ItemSelected;

        public IEnumerable ItemsSource { get; set; }

        public string SelectedValuePath { get; set; }

        public string DisplayMemberPath { get; set; }

        public SelectionPanel()
        {
            this.InitializeComponent();
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                bool changed = !Equals(selectedItem, value);
                selectedItem = value;
                this.MarkSelected();
                if (changed && ItemSelected != null)
                    ItemSelected(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// The SelectedValuePath member of the selected item; -1 when nothing is selected.
        /// </summary>
        public int SelectedValue
        {
            get { return selectedItem == null ? NOT_SELECTED : (int)Read(selectedItem, SelectedValuePath); }
            set { this.SelectedItem = Items().FirstOrDefault(item => (int)Read(item, SelectedValuePath) == value); }
        }

        /// <summary>
        /// Builds a button for each item of ItemsSource; a selected item that is no longer there
        /// is unselected.
        /// </summary>
        public void LoadLayout()
        {
            PART_Items.Children.Clear();
            foreach (object item in Items())
            {
                var button = new ToggleButton { Content = Read(item, DisplayMemberPath), Tag = item, Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2) };
                button.Click += (s, e) => this.SelectedItem = ((ToggleButton)s).Tag;
                PART_Items.Children.Add(button);
            }
            if (!Items().Contains(selectedItem))
                selectedItem = null;
            this.MarkSelected();
        }

        private object[] Items()
        {
            return ItemsSource == null ? new object[0] : ItemsSource.Cast<object>().ToArray();
        }

        private void MarkSelected()
        {
            foreach (ToggleButton button in PART_Items.Children)
                button.IsChecked = Equals(button.Tag, selectedItem);
        }

        private static object Read(object item, string path)
        {
            return string.IsNullOrEmpty(path) ? item : item.GetType().GetProperty(path).GetValue(item, null);
        }
    }
}
