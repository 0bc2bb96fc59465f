/*
 * A checkbox tree node with a caption, child nodes and a list of plain user items. Setting
 * IsChecked pushes the new value down through the children and raises a change notification for
 * each node that changes. VerifyCheckState derives a node's state from its children instead.
 */
namespace VelneTra.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a generic item in a treeview.
    /// </summary>
    public class TreeViewCheckedItem : ViewModelBase
    {
        public int Id { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// These public fields back the read-only Children and Users properties, so callers can
        /// fill the lists through either.
        /// </summary>
        public List<TreeViewCheckedItem> children = new List<TreeViewCheckedItem>();
        public List<TreeViewItem> users = new List<TreeViewItem>();

        public List<TreeViewCheckedItem> Children
        {
            get { return children; }
        }

        public List<TreeViewItem> Users
        {
            get { return users; }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { this.SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Returns early when the value is unchanged, so no notification is raised and the walk
        /// stops there. A child that already holds the new value does not pass it on to its own
        /// children.
        /// </summary>
        private void SetIsChecked(bool value, bool updateChildren, bool updateParent)
        {
            if (value == this.isChecked)
                return;

            this.isChecked = value;

            if (updateChildren)
                this.Children.ForEach(c => c.SetIsChecked(this.isChecked, true, false));

            this.OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// The node becomes checked only when it has children and all of them are checked. No
        /// children, or any mix, gives false: true, true gives true and true, false gives false.
        /// The state is set without cascading back down to the children.
        /// </summary>
        void VerifyCheckState()
        {
            bool state = false;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool current = this.Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = false;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }
    }
}
