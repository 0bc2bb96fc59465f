/*
 * Shows an element for printing below a header. Header data is forwarded to the PART_Header
 * element, and the element to print becomes the content of PART_PrintContent.
 */
namespace VelneTra.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using EvidenceTranserObjects;

    public partial class PART_PrintContentControl : UserControl
    {
        public PART_PrintContentControl()
        {
            this.InitializeComponent();
        }

        public void AttachHeader(string categoryDescription, WeightCategoryDto weightCategory, IList<UserDto> loggedInUsers)
        {
            this.PART_Header.AttachHeader(categoryDescription, weightCategory, loggedInUsers);
        }

        public void AttachControlToPrint(UIElement toPrint)
        {
            // Assigning replaces any element attached earlier, so only the most recent element is
            // printed.
            this.PART_PrintContent.Content = toPrint;
        }
    }
}
