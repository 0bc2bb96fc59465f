/*
 * Wraps a text box for a fight result, with the Fight in its Tag and two menu lists built from the
 * result enums. When menu is true, a left mouse press shows the result list in the popup and a
 * right press swaps the loser list back. A picked item comes through the command in the menu's
 * resources to ContextMenu_Click, which raises FightResultChanged again with this control as
 * sender. When menu is false, the popup is hidden, mouse presses pass through, and text edits are
 * forwarded through this control's TextChanged event instead of the given handler.
 */
namespace VelneTra.Controls {
using VelneTra.Helpers;using global::Sortition;
using global::Sortition.Dto;
using global::Sortition.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

public partial class FightResultTextBox : UserControl, IComponentConnector {

        public TextBox ResultTextBox {
            get {
        return tbResult;
    }
  }

        public Fight Fight {
            get {
        return (Fight)tbResult.Tag;
    }
            set {
        tbResult.Tag = value;
    }
  }

		public List<string> FightResultsList {
            get;
            set;
        }

		public List<string> FightLoserResultsList {
            get;
            set;
        }

		public event EventHandler<ResultTypeArgs> FightResultChanged;

		public event EventHandler<TextChangedEventArgs> TextChanged;

        private bool menu = true;

        public FightResultTextBox(int width, int height, int fontsize, bool bold, VerticalAlignment verticalAlignment,
            VerticalAlignment verticalContentAlignment, HorizontalAlignment horizontalContentAlignment,
            object tag, string name,
            TextChangedEventHandler handler,
            string text,
            bool menu) {

			// Descriptions stand in for names where present, NoneOponent is dropped, and Insert(0)
			// reverses the Enum.GetValues order.
			FightResultsList = new List<string>();
			foreach (var item in Enum.GetValues(typeof(FightResultType))) {
				if (item.ToString() != FightResultType.NoneOponent.ToString()) {
					string description = item.ToString();
					FieldInfo fi = item.GetType().GetField(item.ToString());
					DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
					if (attributes != null && attributes.Length > 0) description = attributes[0].Description;

					FightResultsList.Insert(0, description);
				}
			}

			// Kept in Enum.GetValues order, without NullUser.
			FightLoserResultsList = new List<string>();
			foreach (var item in Enum.GetValues(typeof(FightLoserResultType))) {
				if (item.ToString() != FightLoserResultType.NullUser.ToString()) {
					string description = item.ToString();
					FieldInfo fi = item.GetType().GetField(item.ToString());
					DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
					if (attributes != null && attributes.Length > 0) description = attributes[0].Description;
					FightLoserResultsList.Add(description);
				}
			}

            this.InitializeComponent();
            // The menu items run this command, which hands the chosen item on as a result.
            ((ResultTypeCommand)contextMenu.Resources["ResultCommand"]).FightResultChanged += ContextMenu_Click;
            this.menu = menu;
            // A width, height or font size of zero or less keeps the size set in XAML.
            if (width > 0) tbResult.Width = width;
            if (height > 0) tbResult.Height = height;
            if (fontsize > 0) tbResult.FontSize = fontsize;
            if (bold) tbResult.FontWeight = FontWeights.Bold;
            tbResult.VerticalAlignment = verticalAlignment;
            tbResult.HorizontalContentAlignment = horizontalContentAlignment;
            tbResult.VerticalContentAlignment = verticalContentAlignment;

            // The caller's handler is wired only in menu mode. With a null handler in menu mode,
            // text changes raise nothing from here, and no items source is bound until a mouse
            // press.
            if (handler != null & menu) {
                tbResult.TextChanged += handler;
                contextMenu.SetBinding(ContextMenu.ItemsSourceProperty, new Binding() { Source = FightLoserResultsList });
            }
            if (!menu) {
                contextMenu.Visibility = Visibility.Hidden;
                tbResult.TextChanged += tbResult_TextChanged;
            }

            tbResult.Name = name;
            tbResult.Tag = tag;
            // Text is set after the handlers are attached, so the initial text can already raise
            // them.
            tbResult.Text = text;
		}

		void DataBoundMenuItem_Click( object sender, RoutedEventArgs e ) {
			MenuItem miClicked = e.OriginalSource as MenuItem;
			MessageBox.Show(string.Format("{0} just said Hi!", miClicked.Header));
	}

        /// <summary>
        /// The tooltip shows the chosen FightResultType, which is empty when the picked text
        /// matched no FightResultType.
        /// </summary>
        void ContextMenu_Click(object sender, ResultTypeArgs e) {
			tbResult.ToolTip = e.FightResultType;
			if (FightResultChanged != null) {
				FightResultChanged(this, new ResultTypeArgs(e.FightResultType, e.FightLoserResultType));
			}
		}

        private void tbResult_MouseDown_1(object sender, MouseButtonEventArgs e) {
            // Without a menu the press is left unhandled, so it can reach other handlers.
            if (!menu) return;

            e.Handled = true;

            TextBox tb = sender as TextBox;
            ContextMenu contextMenu = tb.ContextMenu;
            if (e.ChangedButton == MouseButton.Left) {
                contextMenu.SetBinding(ContextMenu.ItemsSourceProperty, new Binding() { Source = FightResultsList });
                contextMenu.PlacementTarget = tb;
                contextMenu.IsOpen = true;
            } else if (e.ChangedButton == MouseButton.Right) {
                contextMenu.SetBinding(ContextMenu.ItemsSourceProperty, new Binding() { Source = FightLoserResultsList });
            }
        }

	    protected void tbResult_TextChanged( object sender, TextChangedEventArgs e ) {
		    // Raised again with the inner TextBox as sender, not this control.
		    if (TextChanged != null) TextChanged( sender, e);
	    }
    }
}
