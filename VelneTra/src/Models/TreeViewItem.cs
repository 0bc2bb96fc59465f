namespace VelneTra.Models
{
    /// <summary>
    /// Represents a generic item in a treeview.
    /// </summary>
    public class TreeViewItem : ViewModelBase
    {
        /// <summary>
        /// Flat item with no children or check state.
        /// </summary>
        public int Id { get; set; }
        public string Caption { get; set; }
    }
}
