/*
 * Turns the text of a chosen menu item into a pair of nullable result types and raises
 * FightResultChanged with them and a null sender.
 */
namespace VelneTra.Controls {
using VelneTra.Helpers;using global::Sortition.Dto;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;

public class ResultRacerCommand : ICommand {

        public event EventHandler CanExecuteChanged;
        public event EventHandler<ResultTypeArgs> FightResultChanged;
        public void Execute(object parameter) {
			// A null parameter becomes the text "null", so the ToString calls below cannot fail.
			var parameterAsObj = (parameter == null) ? "null" : parameter;
			if (FightResultChanged != null) {
				FightResultType? ft = null;
				FightLoserResultType? flt = null;
				// Enum.Parse matches member names or numeric text and throws otherwise. The empty
				// catch leaves the value null.
				try {
					ft = (FightResultType)Enum.Parse(typeof(FightResultType), parameterAsObj.ToString());
				} catch (Exception) { }
				try {
					flt = (FightLoserResultType)Enum.Parse(typeof(FightLoserResultType), parameterAsObj.ToString());
				} catch (Exception) { }
				try {
					// Menu texts are Descriptions, so when name parsing fails, each loser value's
					// Description is compared. With duplicate texts, the last match wins.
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

        public bool CanExecute(object parameter) {
			return true;
		}
    }
}
