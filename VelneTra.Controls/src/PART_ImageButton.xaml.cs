/*
 * A WPF user control that shows one image and acts as a button. Dependency properties feed the
 * image part: ImageHeight and ImageWidth resize the whole control, ImageSource or ShortImageSource
 * choose the picture, and TooltipLocalized puts a translated tooltip on it. A left mouse press on
 * the image runs Command with CommandParameter when a command is set, and otherwise raises Click.
 * Hover, leave and enabled changes start storyboards that are looked up by key. While a command is
 * set, the control listens to its CanExecuteChanged and copies CanExecute into IsEnabled, so the
 * command drives the enabled look.
 */
using VelneTra.Localization;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace VelneTra.Controls
{
    /// <summary>
    /// “Image button” - implementation of button with image as content.
    /// Usage:
    /// <local:PART_ImageButton ShortImageSource="ButtonRollUp" ImageHeight="18" ImageWidth="18" />
    /// </summary>
    public partial class PART_ImageButton : UserControl
    {
        /// <summary>
        /// Resource keys for RunStoryBoard; each must resolve to a Storyboard in the control's
        /// resources or an ancestor's, because the lookup result is used without a null check.
        /// </summary>
        private const string SB_MouseEnter = "SB_MouseEnter";
        private const string SB_Normal = "SB_Normal";
        private const string SB_Disabled = "SB_Disabled";

        /// <summary>
        /// Defaults to 20. The callback sets the control's own Height, not only the image's. WPF
        /// does not call it for the default, so Height stays unset until ImageHeight is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(PART_ImageButton),
            new PropertyMetadata(20.0d, OnImageHeightPropertyChanged));
        private static void OnImageHeightPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = o as PART_ImageButton;
            m.Height = m.ImageHeight;
        }
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Same as ImageHeight, but it sets the control's Width.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(PART_ImageButton),
            new PropertyMetadata(20.0d, OnImageWidthPropertyChanged));
        private static void OnImageWidthPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = o as PART_ImageButton;
            m.Width = m.ImageWidth;
        }
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// Both this and ShortImageSource write PART_ButtonImage.Source, so whichever was set last
        /// decides the picture.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PART_ImageButton),
            new PropertyMetadata(null, OnImageSourcePropertyChanged));
        private static void OnImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = d as PART_ImageButton;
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
        /// Takes a bare file name, without extension, from the Images folder of the
        /// VelneTra.Infrastructure assembly resources. For example, "ButtonRollUp" loads
        /// ButtonRollUp.png from there.
        /// </summary>
        public static readonly DependencyProperty ShortImageSourceProperty =
            DependencyProperty.Register("ShortImageSource", typeof(string), typeof(PART_ImageButton),
            new PropertyMetadata(null, OnShortImageSourcePropertyChanged));
        private static void OnShortImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = d as PART_ImageButton;
            if (m == null)
                return;
            // Convert.ToString turns null into an empty string, so null and "" both clear the
            // image.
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
        /// Each change rewires the CanExecuteChanged subscription through RegisterCommand, which
        /// gets both the old and the new command.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(PART_ImageButton),
            new PropertyMetadata(null, OnCommandPropertyChanged));
        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = d as PART_ImageButton;
            if (m != null)
                m.RegisterCommand(e.OldValue as System.Windows.Input.ICommand, e.NewValue as System.Windows.Input.ICommand);
        }
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(PART_ImageButton),
            new PropertyMetadata(null, OnCommandParameterPropertyChanged));
        /// <summary>
        /// A new parameter can change what CanExecute answers, so enabled state is worked out
        /// again; HandleCanExecuteChanged reads Command and CommandParameter itself and ignores
        /// both arguments.
        /// </summary>
        private static void OnCommandParameterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = d as PART_ImageButton;
            if (m != null)
            {
                object o = m.GetValue(CommandProperty);
                m.HandleCanExecuteChanged(o, null);
            }
        }
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Raised on a left press on the image only when Command is null.
        /// </summary>
        public event RoutedEventHandler Click;

        /// <summary>
        /// Holds a localization key that is resolved through AppLocalizationManager.GetString.
        /// Setting null or empty keeps the previous tooltip rather than removing it.
        /// </summary>
        public static readonly DependencyProperty TooltipLocalizedProperty =
            DependencyProperty.Register("TooltipLocalized", typeof(string), typeof(PART_ImageButton),
            new PropertyMetadata(OnTooltipLocalizedPropertyChanged));
        private static void OnTooltipLocalizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PART_ImageButton m = d as PART_ImageButton;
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
        /// Handlers are wired after InitializeComponent because they refer to PART_ButtonImage,
        /// which it creates.
        /// </summary>
        public PART_ImageButton()
        {
            InitializeComponent();
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            // Entering plays the hover storyboard; leaving or an enabled change goes back to the
            // normal or disabled one.
            this.MouseEnter += (s, e) => RunStoryBoard(SB_MouseEnter);
            this.MouseLeave += (s, e) => SetStoryboardByEnabled();
            this.IsEnabledChanged += (s, e) => SetStoryboardByEnabled();
            //click implementation
            this.PART_ButtonImage.MouseLeftButtonDown += (s, e) =>
            {
                // Only one path runs, and Command has priority over Click. When CanExecute is
                // false, HandleCanExecuteChanged disables the control, and disabled elements get
                // no mouse input.
                if (Command != null)
                    Command.Execute(CommandParameter);
                else if (Click != null)
                    Click(s, e);
                else
                {
                    //manual run code
                }
            };
            //set focus to this control to fire "lostfocus" event for currently selected textbox
            this.PART_ButtonImage.MouseLeftButtonDown += (s, e) => { this.Focus(); e.Handled = true; };
        }

        private void SetStoryboardByEnabled()
        {
            if (this.IsEnabled)
                RunStoryBoard(SB_Normal);
            else
                RunStoryBoard(SB_Disabled);
        }

        /// <summary>
        /// TryFindResource searches this control, then its ancestors, then application resources.
        /// </summary>
        private void RunStoryBoard(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            Storyboard sb = (Storyboard)this.TryFindResource(name);
            sb.Begin();
        }

        /// <summary>
        /// The old command is unsubscribed first so that a replaced command no longer toggles this
        /// control. Removal matches the delegate by its target and method. The immediate call makes
        /// IsEnabled follow the new command at once.
        /// </summary>
        private void RegisterCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= new EventHandler(HandleCanExecuteChanged);
            if (newCommand != null)
                newCommand.CanExecuteChanged += new EventHandler(HandleCanExecuteChanged);
            HandleCanExecuteChanged(newCommand, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing while Command is null, so clearing Command leaves IsEnabled as it was.
        /// Assigning IsEnabled also raises IsEnabledChanged when the value changes.
        /// </summary>
        private void HandleCanExecuteChanged(object sender, EventArgs args)
        {
            if (this.Command != null)
            {
                this.IsEnabled = Command.CanExecute(this.CommandParameter);
                if (this.IsEnabled)
                    RunStoryBoard(SB_Normal);
                else
                    RunStoryBoard(SB_Disabled);
            }
        }

        /// <summary>
        /// Enable (IsEnabled = true)
        /// </summary>
        public void Enable()
        {
            // While a command is set, its next CanExecuteChanged overrides what Enable or Disable
            // set.
            this.IsEnabled = true;
        }

        /// <summary>
        /// Disable (IsEnabled = false)
        /// </summary>
        public void Disable()
        {
            this.IsEnabled = false;
        }
    }
}
