/*
 * Shows a fight participant's text in a label whose popup menu lets the user pick a result for the
 * Fight kept in the label's Tag. The constructor builds two lists of menu texts from the
 * FightResultType and FightLoserResultType enums and binds the menu to the loser list. A left
 * mouse press swaps in the result list and opens the menu at the label, and a right press swaps
 * the loser list back. A picked item reaches ContextMenu_Click through the command in the menu's
 * resources and is raised again as FightResultChanged, with this control as sender.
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

public partial class FightResultLabel : UserControl, IComponentConnector {

        public Label RacerLabel {
            get {
        return lRacer;
    }
  }

        public Fight Fight {
            get {
        return (Fight)lRacer.Tag;
    }
            set {
        lRacer.Tag = value;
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

        public FightResultLabel(string content, string name, Fight tag, double zoom) {

			// Each value's Description text is used when it has one, else its name, and
			// NoneOponent is left out. Insert(0) reverses the order Enum.GetValues gives, so
			// values A, B, C appear as C, B, A.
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

			// Built the same way but with Add, so the order follows Enum.GetValues, and NullUser
			// is left out.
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

            // Both lists must exist before this, and the command lookup below needs the
            // contextMenu that InitializeComponent creates.
            this.InitializeComponent();
            // The menu items run this command, which hands the chosen item on as a result.
            ((ResultRacerCommand)contextMenu.Resources["ResultCommand"]).FightResultChanged += ContextMenu_Click;

			lRacer.Content = content;
			if (name != null) {
				// Hyphens are not allowed in WPF element names, so "12-3" becomes "label12e3".
				lRacer.Name = "label" + name.Replace("-", "e");
			}
			lRacer.Tag = tag;

			// Base size 12 scaled by zoom, so a zoom of 1.5 gives 18.
			lRacer.FontSize = 12 * zoom;

			contextMenu.SetBinding(ContextMenu.ItemsSourceProperty, new Binding() { Source = FightLoserResultsList });
		}

		void ContextMenu_Click( object sender, ResultTypeArgs e ) {
			lRacer.ToolTip = e.FightResultType;
			if (FightResultChanged != null) {
				FightResultChanged(this, new ResultTypeArgs(e.FightResultType, e.FightLoserResultType));
			}
		}

		private void lRacer_MouseDown( object sender, MouseButtonEventArgs e ) {
			// Marks the press handled so it does not bubble on to parent elements.
			e.Handled = true;

			Label lab = sender as Label;
			ContextMenu contextMenu = lab.ContextMenu;
			if (e.ChangedButton == MouseButton.Left) {
				contextMenu.SetBinding(ContextMenu.ItemsSourceProperty, new Binding() { Source = FightResultsList });
				contextMenu.PlacementTarget = lab;
				contextMenu.IsOpen = true;
			} else if (e.ChangedButton == MouseButton.Right) {
				contextMenu.SetBinding(ContextMenu.ItemsSourceProperty, new Binding() { Source = FightLoserResultsList });
			}
		}


    }
}
