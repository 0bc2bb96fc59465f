/*
 * Fills the grid with three buttons, one in each 50-pixel row, labelled with the localized strings
 * for "First", "Second" and "Third". Clicking any of them opens a new SpiderWindow that shows a
 * SpidersMatch made with no arguments. The button does not pass on which match was chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VelneTra.Localization;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for CurrentMatchs.xaml
    /// </summary>
    public partial class CurrentMatchs : UserControl
    {
        public CurrentMatchs()
        {
            InitializeComponent();
            LoadMatchs();
        }

        private void LoadMatchs()
        {
            List<string> matchNames = new List<string>(3);

            matchNames.Add(AppLocalizationManager.GetString("First"));
            matchNames.Add(AppLocalizationManager.GetString("Second"));
            matchNames.Add(AppLocalizationManager.GetString("Third"));

            foreach (string matchName in matchNames)
            {
                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = new GridLength(50, GridUnitType.Pixel);
                grid.RowDefinitions.Add(rowDef);

                CreateButton(matchName);
            }
        }

        /// <summary>
        /// Puts the button in the last row of the grid, so the caller must add that row first.
        /// </summary>
        protected void CreateButton(string content)
        {
            Button button = new Button();
            button.Content = content;
            button.Click += new RoutedEventHandler(button_Click);

            grid.Children.Add(button);
            Grid.SetColumn(button, 0);
            Grid.SetRow(button, grid.RowDefinitions.Count - 1);
        }

        protected void button_Click(object sender, EventArgs e)
        {
            VelneTra.SpiderWindow window = new VelneTra.SpiderWindow();
            SpidersMatch spider = new SpidersMatch();
            window.Content = spider;
            window.Show();
        }
    }
}
