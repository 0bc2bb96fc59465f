/*
 * Code-behind for a user control whose layout comes wholly from its XAML.
 */
namespace VelneTra.Controls {
using System.Windows;
using System.Windows.Controls;

public partial class PART_SpiderRepairTable : UserControl {

	    public PART_SpiderRepairTable() {
		    this.InitializeComponent();
		}
    }
}
