/*
 * Maps a clicked menu text to a FightResultType and a FightLoserResultType, either of which may
 * stay null, and passes both on through FightResultChanged with a null sender. Nothing happens
 * when no one is subscribed.
 */
namespace VelneTra.Controls {
using VelneTra.Helpers;using global::Sortition;
using global::Sortition.Dto;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

public class ResultTypeCommand : ICommand {

		public event EventHandler CanExecuteChanged;

		public event EventHandler<ResultTypeArgs> FightResultChanged;

		public void Execute( object parameter ) {
			// Substituting "null" keeps the ToString calls below from failing on a null parameter.
			var parameterAsObj = (parameter == null) ? "null" : parameter;
			if (FightResultChanged != null) {
				FightResultType? ft = null;
				FightLoserResultType? flt = null;
				try {
					// Parsing accepts a member name or numeric text, so for example "2" yields
					// value 2 of both enums. A failed parse is swallowed and leaves null.
					ft = (FightResultType)Enum.Parse(typeof(FightResultType), parameterAsObj.ToString());
				} catch (Exception) { }
				try {
					flt = (FightLoserResultType)Enum.Parse(typeof(FightLoserResultType), parameterAsObj.ToString());
				} catch (Exception) { }
				try {
					// The Descriptions are scanned only when the name lookup failed, and the last
					// equal one wins.
					if (flt == null) {
						foreach (var item in Enum.GetValues(typeof(FightLoserResultType))) {
							string description = item.ToString();
							FieldInfo fi = item.GetType().GetField(item.ToString());
							DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
							if (attributes != null && attributes.Length > 0) description = attributes[0].Description;
							if (parameterAsObj.ToString() == description) flt = (FightLoserResultType)item;
						}
					}
				} catch (Exception) { }
				FightResultChanged(null, new ResultTypeArgs(ft, flt));
			}
		}

	    public bool CanExecute( object parameter ) {
		    return true;
		}
    }
}
