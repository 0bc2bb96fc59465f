/*
 * A collapsible main menu control. Each menu button's Click becomes a TargetMenuItem value raised
 * through OnMenuItemRequestEvent, so the host decides what to show. A toggle button switches the
 * width between 50 and 200 and tells every PART_MenuItemButton in the stack to show or hide its
 * text. It also saves the open state in application settings. ShowOrHide sets the toggle from
 * code, which runs the same handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for PART_MainMenu.xaml
    /// </summary>
    public partial class PART_MainMenu : UserControl
    {
        /// <summary>
        /// Raised with the chosen TargetMenuItem; it stays null while no handler is subscribed.
        /// </summary>
        public event OnMenuItemRequest OnMenuItemRequestEvent;

        public PART_MainMenu()
        {
            InitializeComponent();

            // Handlers are wired after InitializeComponent because the named PART_ elements exist
            // only once the XAML has loaded.
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_SelectEvent.Click += (s, e) =>
            {
                ProcessMenuItemClick(TargetMenuItem.MatchSelection);
            };

            this.PART_RacersRegistration.Click += (s, e) =>
            {
                ProcessMenuItemClick(TargetMenuItem.RacersRegistration);
            };

            this.PART_Sortition.Click += (s, e) =>
            {
                ProcessMenuItemClick(TargetMenuItem.Sortition);
            };

            this.PART_Organization.Click += (s, e) =>
            {
                ProcessMenuItemClick(TargetMenuItem.MatchOrganization);
            };

            this.PART_Synchronization.Click += (s, e) =>
            {
                ProcessMenuItemClick(TargetMenuItem.DataSynchronization);
            };

            this.PART_ShowAppSettings.Click += (s, e) =>
            {
                ProcessMenuItemClick(TargetMenuItem.Settings);
            };

            // Checked and Unchecked share one handler, which reads IsChecked to tell the two
            // states apart.
            this.PART_ShowHide.Checked += new RoutedEventHandler(PART_ShowHide_Click);
            this.PART_ShowHide.Unchecked += new RoutedEventHandler(PART_ShowHide_Click);
        }

        private void PART_ShowHide_Click(object sender, RoutedEventArgs e)
        {
            bool isMenuOpen = this.PART_ShowHide.IsChecked.Value;

            // A collapsed menu is 50 wide and an expanded one is 200 wide.
            if (!isMenuOpen) this.Width = 50;
            else this.Width = 200;

            //Zobraz popisky u položek menu
            foreach (var menuItem in this.PART_MenuStack.Children)
            {
                // Only PART_MenuItemButton children have their text toggled; any other child of
                // the stack is skipped.
                if (menuItem is PART_MenuItemButton)
                {
                    PART_MenuItemButton menuItemButton = menuItem as PART_MenuItemButton;
                    menuItemButton.ShowHideText(isMenuOpen);
                }
            }

            // The open state is stored and saved on every toggle.
            Properties.Settings.Default.OPENED_MAIN_MENU = isMenuOpen;
            Properties.Settings.Default.Save();
        }

        private void ProcessMenuItemClick(TargetMenuItem targetMenuItem)
        {
            if (OnMenuItemRequestEvent != null) OnMenuItemRequestEvent(targetMenuItem);
        }

        public void ShowOrHide(bool show)
        {
            // Changing IsChecked raises Checked or Unchecked, so width, labels and the saved
            // setting follow; setting the value it already has raises nothing.
            this.PART_ShowHide.IsChecked = show;
        }
    }
}
