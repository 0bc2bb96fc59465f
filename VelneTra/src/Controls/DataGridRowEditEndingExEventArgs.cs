/*
 * Adds the edited value, as a string, to the data grid's row-edit-ending arguments.
 */
using System.Windows.Controls;

namespace VelneTra.Controls
{
    public class DataGridRowEditEndingExEventArgs : DataGridRowEditEndingEventArgs
    {
        public string NewValue { get; set; }
        public DataGridRowEditEndingExEventArgs(DataGridRow row, DataGridEditAction action, string newValue)
            : base(row, action)
        {
            NewValue = newValue;
        }
    }
}
