namespace JalmeLor
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FightControl.xaml
    /// </summary>
    public partial class FightControl : UserControl
    {
        /// <summary>Initializes a new instance of the FightControl class.</summary>
        public FightControl()
        {
            // Loads the empty grid defined in the XAML; the panel has no other content or
            // behaviour.
            this.InitializeComponent();
        }
    }
}
