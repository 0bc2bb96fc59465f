/*
 * A WPF user control that shows an image with a text label under it, used as a menu-style button.
 * ImageHeight and ImageWidth size only the image part. ImageSource or ShortImageSource pick the
 * picture, MenuText or the localization key in MenuTextLocalized fill the label, and
 * TooltipLocalized sets a translated tooltip. A left mouse press anywhere on the control raises
 * Click and then takes focus. Hover, leave and enabled changes start storyboards looked up by
 * resource key. There is no command support, so enabled state changes only through IsEnabled,
 * Enable or Disable.
 */
using VelneTra.Localization;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace VelneTra.Controls
{
    /// <summary>
    /// “Menu item button” - implementation of button with image and text under image.
    /// Usage:
    /// <local:PART_MenuItemButton ImageHeight="24" ImageWidth="24" ShortImageSource="openfolder" TooltipLocalized="Tooltip.LoadSnippet" MenuText="(?)" MenuTextLocalized="Menu.Font" MouseLeftButtonDown="LoadFontButton_MouseLeftButtonDown" />
    /// </summary>
    public partial class PART_MenuItemButton : UserControl
    {
        /// <summary>
        /// Keys passed to RunStoryBoard; each must resolve to a Storyboard, since the lookup result
        /// is used without a null check.
        /// </summary>
        private const string SB_MouseEnter = "SB_MouseEnter";
        private const string SB_Normal = "SB_Normal";
        private const string SB_Disabled = "SB_Disabled";

        /// <summary>
        /// Defaults to 20 and sizes only PART_ButtonImage, leaving the control's size to layout.
        /// WPF does not call the callback for the default.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(PART_MenuItemButton),
            new PropertyMetadata(20.0d, OnImageHeightPropertyChanged));
        private static void OnImageHeightPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = o as PART_MenuItemButton;
            m.PART_ButtonImage.Height = (double)e.NewValue;
        }
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Like ImageHeight, for the image width.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(PART_MenuItemButton),
            new PropertyMetadata(20.0d, OnImageWidthPropertyChanged));
        private static void OnImageWidthPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = o as PART_MenuItemButton;
            m.PART_ButtonImage.Width = (double)e.NewValue;
        }
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// Shares PART_ButtonImage.Source with ShortImageSource; the last one set wins.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PART_MenuItemButton),
            new PropertyMetadata(null, OnImageSourcePropertyChanged));
        private static void OnImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = d as PART_MenuItemButton;
            if (m == null)
                return;
            m.PART_ButtonImage.Source = e.NewValue as ImageSource;
        }
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// A bare name such as "openfolder" loads openfolder.png from the Images folder of the
        /// VelneTra.Infrastructure assembly resources.
        /// </summary>
        public static readonly DependencyProperty ShortImageSourceProperty =
            DependencyProperty.Register("ShortImageSource", typeof(string), typeof(PART_MenuItemButton),
            new PropertyMetadata(null, OnShortImageSourcePropertyChanged));
        private static void OnShortImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = d as PART_MenuItemButton;
            if (m == null)
                return;
            // Null and empty both become "", which clears the image.
            string shortImageSource = Convert.ToString(e.NewValue);
            if (string.IsNullOrEmpty(shortImageSource))
                m.PART_ButtonImage.Source = null;
            else
                m.PART_ButtonImage.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/VelneTra.Infrastructure;component/Images/{0}.png", shortImageSource), UriKind.Absolute));
        }
        public string ShortImageSource
        {
            get { return (string)GetValue(ShortImageSourceProperty); }
            set { SetValue(ShortImageSourceProperty, value); }
        }

        /// <summary>
        /// Localization key for the image tooltip. Null or empty keeps the previous tooltip.
        /// </summary>
        public static readonly DependencyProperty TooltipLocalizedProperty =
            DependencyProperty.Register("TooltipLocalized", typeof(string), typeof(PART_MenuItemButton),
            new PropertyMetadata(OnTooltipLocalizedPropertyChanged));
        private static void OnTooltipLocalizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = d as PART_MenuItemButton;
            if (m == null)
                return;
            string val = e.NewValue == null ? string.Empty : (string)e.NewValue;
            if (!string.IsNullOrEmpty(val))
            {
                val = AppLocalizationManager.GetString(val);
                m.PART_ButtonImage.ToolTip = new System.Windows.Controls.ToolTip() { Content = val };
            }
        }
        public string TooltipLocalized
        {
            get { return (string)GetValue(TooltipLocalizedProperty); }
            set { SetValue(TooltipLocalizedProperty, value); }
        }

        /// <summary>
        /// The "(?)" default is not copied into PART_MenuText by this callback; the label changes
        /// only when MenuText is assigned.
        /// </summary>
        public static readonly DependencyProperty MenuTextProperty =
            DependencyProperty.Register("MenuText", typeof(string), typeof(PART_MenuItemButton),
            new PropertyMetadata("(?)", OnMenuTextPropertyChanged));
        private static void OnMenuTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = d as PART_MenuItemButton;
            if (m == null)
                return;
            m.PART_MenuText.Text = Convert.ToString(e.NewValue);
        }
        public string MenuText
        {
            get { return (string)GetValue(MenuTextProperty); }
            set { SetValue(MenuTextProperty, value); }
        }

        /// <summary>
        /// Writes the same PART_MenuText.Text as MenuText, so the later one wins. With
        /// MenuText="(?)" MenuTextLocalized="Menu.Font" set in that XAML order, the label ends up
        /// as the string for the key Menu.Font. Null or empty leaves the label as it is.
        /// </summary>
        public static readonly DependencyProperty MenuTextLocalizedProperty =
            DependencyProperty.Register("MenuTextLocalized", typeof(string), typeof(PART_MenuItemButton),
            new PropertyMetadata(OnMenuTextLocalizedPropertyChanged));
        private static void OnMenuTextLocalizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_MenuItemButton m = d as PART_MenuItemButton;
            if (m == null)
                return;
            string val = e.NewValue == null ? string.Empty : (string)e.NewValue;
            if (!string.IsNullOrEmpty(val))
            {
                val = AppLocalizationManager.GetString(val);
                m.PART_MenuText.Text = val;
            }
        }
        public string MenuTextLocalized
        {
            get { return (string)GetValue(MenuTextLocalizedProperty); }
            set { SetValue(MenuTextLocalizedProperty, value); }
        }

        /// <summary>
        /// Raised on every left press on the control.
        /// </summary>
        public event RoutedEventHandler Click;

        public PART_MenuItemButton()
        {
            // Must run before RegisterUIEvents, which uses parts created here.
            InitializeComponent();
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            // Hover shows the mouse-enter storyboard; leaving or an enabled change returns to the
            // storyboard for the current state.
            this.MouseEnter += (s, e) => RunStoryBoard(SB_MouseEnter);
            this.MouseLeave += (s, e) => SetStoryboardByEnabled();
            this.IsEnabledChanged += (s, e) => SetStoryboardByEnabled();
            //click implementation
            this.MouseLeftButtonDown += (s, e) =>
            {
                if (Click != null)
                    Click(s, e);
                else 
                {
                    //manual run code
                }
            };
            //set focus to this control to fire "lostfocus" event for currently selected textbox
            this.MouseLeftButtonDown += (s, e) => { this.Focus(); e.Handled = true; };
        }

        /// <summary>
        /// Shared by leave and enabled change, so both end in the same state storyboard.
        /// </summary>
        private void SetStoryboardByEnabled()
        {
            if (this.IsEnabled)
                RunStoryBoard(SB_Normal);
            else
                RunStoryBoard(SB_Disabled);
        }

        /// <summary>
        /// TryFindResource searches this control, its ancestors, then application resources.
        /// </summary>
        private void RunStoryBoard(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            Storyboard sb = (Storyboard)this.TryFindResource(name);
            sb.Begin();
        }

        /// <summary>
        /// Enable (IsEnabled = true)
        /// </summary>
        public void Enable()
        {
            // Raises IsEnabledChanged when the value changes, which plays the normal storyboard.
            this.IsEnabled = true;
        }

        /// <summary>
        /// Disable (IsEnabled = false)
        /// </summary>
        public void Disable()
        {
            this.IsEnabled = false;
        }

        /// <summary>
        /// Change visibility of the "Text" property (hide or show text).
        /// </summary>
        /// <param name="showText">True to show text, false - hide.</param>
        public void ShowHideText(bool showText)
        {
            // Hidden keeps the label's layout space, so the button does not shrink when the text
            // is hidden.
            this.PART_MenuText.Visibility = showText ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
