/*
 * Shows one racer's name in a WPF label that can be dragged onto another such label, either to
 * swap two racers between fights or to move a racer to or from the drop labels that hold racers
 * left out of the drawing. Each label's Tag holds a LabelUserFightTag with the fight, the racer,
 * the owning sortition item and a change type. The drop handler rewrites these tags and the label
 * contents, asks the affected items to refresh through UpdateItem, and raises
 * SortitionRacerChanged with copies that describe the source and the target. Label names carry a
 * "label" prefix, which the drop handler uses to recognise drop labels and to read their index.
 * The context-menu delete blanks a racer in place and does not raise the event.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using ZaldaRel.Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using Sortition.Model;
using Sortition.Dto;
using EvidenceTranserObjects;
using VelneTra.Helpers;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Controls;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for RacerDragDropLabel.xaml
    /// </summary>
    public partial class RacerDragDropLabel : UserControl
    {
        #region static

        private readonly AppContext appContext = AppContext.GetInstance();
        /// <summary>
        /// Stays true for the parameterless constructor; when false, the context menu is hidden and
        /// Smazat_Click returns at once.
        /// </summary>
        private bool canMenu = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gives outside code the inner label that holds the racer's Tag and name; Smazat_Click
        /// works on this same label.
        /// </summary>
        public System.Windows.Controls.Label RacerLabel
        {
            get { return this.lRacer; }
        }

        #endregion
        #region Events

        /// <summary>
        /// Raised at the end of each completed drop, and only when a handler is attached; Source
        /// and Target describe both ends of the move.
        /// </summary>
        public event EventHandler<RacerPositionChangedEventArgs> SortitionRacerChanged;

        #endregion

        #region Constructors

        public RacerDragDropLabel()
        {
            InitializeComponent();
        }

        public RacerDragDropLabel(string content, string name, object tag, double zoom, bool canmenu)
        {
            this.InitializeLabel(content, name, tag);
            // The base size of 12 is scaled by zoom, so a zoom of 1.5 gives a font size of 18.
            this.lRacer.FontSize = 12 * zoom;
            this.canMenu = canmenu;
            // Hiding the menu here works together with the canMenu check in Smazat_Click, which
            // keeps deletion blocked even if the menu is reached another way.
            if (!canMenu)
                this.contextMenu.Visibility = System.Windows.Visibility.Hidden;
        }

        public RacerDragDropLabel(string content, string name, object tag, double zoom, double fontsize, bool canmenu)
        {
            this.InitializeLabel(content, name, tag);
            this.lRacer.FontSize = fontsize * zoom;
            this.canMenu = canmenu;
            if (!canMenu)
                this.contextMenu.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion

        #region Private methods

        private void InitializeLabel(string content, string name, object tag)
        {
            InitializeComponent();
            this.lRacer.Content = content;
            if (name != null)
            {
                // WPF element names must be valid identifiers, so "-" is swapped for "e". With the
                // 5-character "label" prefix, "drop3" becomes "labeldrop3" and "-2" becomes
                // "labele2".
                this.lRacer.Name = "label" + name.Replace("-", "e");
            }
            this.lRacer.Tag = tag;
            // Keeps an empty or blanked label wide enough to be a drop target.
            this.lRacer.MinWidth = 100;
        }

        #endregion

        #region Drag n Drop labels

        private void lRacer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Label dragLabel = (System.Windows.Controls.Label)sender;
            // Wraps the label itself, so the drop handler can read it back with
            // GetData(typeof(Label)).
            DataObject data = new DataObject(sender);

            // Runs a modal drag loop that returns only when the drop ends or is cancelled.
            DragDrop.DoDragDrop(dragLabel, data, DragDropEffects.Move);
        }

        private void lRacer_PreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
        }

        private void lRacer_PreviewDrop(object sender, DragEventArgs e)
        {
            // helper proměnné pro uložení pozice závodníka v zápase
            SortitionDrawingItem sourceItem = new SortitionDrawingItem();
            SortitionDrawingItem targetItem = new SortitionDrawingItem();

            System.Windows.Controls.Label drag = (System.Windows.Controls.Label)e.Data.GetData(typeof(System.Windows.Controls.Label));
            System.Windows.Controls.Label target = (System.Windows.Controls.Label)sender;

            // zkopíruj zápas k labelu
            Fight dragFight = drag.Tag == null ? null : ((LabelUserFightTag)drag.Tag).Fight;
            Fight targetFight = target.Tag == null ? null : ((LabelUserFightTag)target.Tag).Fight;

            //Nastavení aktuálni zobrazene tabule pro přesun zápasů
            int dragTable = 0;
            int targetTable = 0;
            // Skips the 5-character "label" prefix, so "labeldrop3" yields "drop3". TryParse then
            // fails on that text and leaves the value at 0.
            string dragTableStr = (drag.Name.Length <= 5) ? string.Empty : drag.Name.Substring(5);
            string targetTableStr = (target.Name.Length <= 5) ? string.Empty : target.Name.Substring(5);
            Int32.TryParse(dragTableStr, out dragTable);
            Int32.TryParse(targetTableStr, out targetTable);

            sourceItem.Fight = dragFight;
            targetItem.Fight = targetFight;

            // pozice v zápase
            if (drag.Tag == null)
                return; // jen pro nezobrazené labely

            SortitionDrawingItem savedSource;
            SortitionDrawingItem savedTarget;

            // --------------------------------------------- POSUN ZÁVODNIKA DO TABULKY PRO NEZOBRAZENÉ ---------------------
            if (target.Name.StartsWith("labeldrop") == true)
            {
                // pokud sem závodník již přesunut máme, není kam dále táhnout
                if (target.Tag != null)
                    return;

                targetItem.ItemType = SortitionDrawingItemType.DropLabel;
                // Only the final character is parsed, so the index is read as a single digit:
                // "labeldrop3" gives 3, and "labeldrop12" would give 2.
                targetItem.DropLabel = new DropLabelInfo(Int32.Parse(target.Name.Substring(target.Name.Length - 1)));

                target.Content = drag.Content;

                LabelUserFightTag dragTag = (LabelUserFightTag)drag.Tag;

                if (dragTag.Fight != null)
                    sourceItem.FightRacerPosition = dragTag.Fight.Racer1.Id == dragTag.Racer.Id ? FightRacerPosition.Racer1 : FightRacerPosition.Racer2;
                // The source keeps its fight and item but gets a ReplacementRacer, so the fight
                // slot stays filled with a placeholder.
                drag.Tag = new LabelUserFightTag(dragTag.Fight, new ReplacementRacer(), dragTag.Item);
                ((LabelUserFightTag)drag.Tag).ChangeType = SortitionRacerChangeType.MoveToDrop;

                // The drop label gets no fight and no item, so the UpdateItem call further down is
                // skipped for it.
                target.Tag = new LabelUserFightTag(null, dragTag.Racer, null);
                ((LabelUserFightTag)target.Tag).ChangeType = SortitionRacerChangeType.MoveToDrop;

                drag.Content = "              ";

                //last source and target copy
                savedSource = sourceItem.Copy();
                // Both copies are taken before the later branch sets the source's ItemType and
                // DropLabel.
                savedTarget = targetItem.Copy();
            }
            // ------------------------------------------   presun závodníka (prohození jmen) ---------------------
            else
            {
                targetItem.ItemType = SortitionDrawingItemType.Fight;

                LabelUserFightTag dragTag = (LabelUserFightTag)drag.Tag;
                LabelUserFightTag targetTag = (LabelUserFightTag)target.Tag;

                //Kontroly zda je vyplněn zápas
                if (dragTag.Fight != null)
                    sourceItem.FightRacerPosition = dragTag.Fight.Racer1.Id == dragTag.Racer.Id ? FightRacerPosition.Racer1 : FightRacerPosition.Racer2;

                // This assumes the target label has a tag; a null target Tag would throw here.
                if (targetTag.Fight != null)
                    targetItem.FightRacerPosition = targetTag.Fight.Racer1.Id == targetTag.Racer.Id ? FightRacerPosition.Racer1 : FightRacerPosition.Racer2;

                UserDto dragRacer = ((LabelUserFightTag)drag.Tag).Racer;

                ((LabelUserFightTag)drag.Tag).ChangeType = SortitionRacerChangeType.Change;
                ((LabelUserFightTag)target.Tag).ChangeType = SortitionRacerChangeType.Change;

                //last source and target copy
                savedSource = sourceItem.Copy();
                // The copies are taken before the swap below, so they record where each racer was
                // before the move.
                savedTarget = targetItem.Copy();

                ((LabelUserFightTag)drag.Tag).Racer = ((LabelUserFightTag)target.Tag).Racer;
                ((LabelUserFightTag)target.Tag).Racer = dragRacer;
            }

            // z odstraněných labelů - ( zamezí přesun nezobrazeného již na již ) bez umístění
            if (drag.Name.StartsWith("labeldrop") == true)
            {
                ((LabelUserFightTag)drag.Tag).ChangeType = (((LabelUserFightTag)drag.Tag).Racer.Id == -1) ? SortitionRacerChangeType.Delete : SortitionRacerChangeType.Delete;

                // závodník z tabulky nezobrazených
                ((LabelUserFightTag)target.Tag).ChangeType = SortitionRacerChangeType.MoveFromDrop;

                sourceItem.ItemType = SortitionDrawingItemType.DropLabel;
                sourceItem.DropLabel = new DropLabelInfo(Int32.Parse(drag.Name.Substring(drag.Name.Length - 1)));

                // A racer Id of -1 marks a placeholder such as ReplacementRacer, so a drop label
                // that receives a placeholder in exchange becomes empty.
                if ((drag.Tag != null) && (((LabelUserFightTag)drag.Tag).Racer != null) && (((LabelUserFightTag)drag.Tag).Racer.Id != -1))
                    drag.Content = String.Format("{0}, {1}", ((LabelUserFightTag)drag.Tag).Racer.LastName, ((LabelUserFightTag)drag.Tag).Racer.FirstName);
                else
                {
                    drag.Content = "xxxxxxxxxxxxxxxx";
                    // With a null Tag, this drop label counts as empty: it can accept a racer
                    // again, and it cannot be dragged from.
                    drag.Tag = null;
                }
            }
            else
            {
                sourceItem.ItemType = SortitionDrawingItemType.Fight;

                if (((LabelUserFightTag)drag.Tag).Item != null)
                {
                    // The target's Item is null when the target is a drop label; that case is
                    // passed to UpdateItem as true.
                    bool itemInv = ((LabelUserFightTag)target.Tag).Item == null;
                    ISortitionControl dragItem = ((LabelUserFightTag)drag.Tag).Item;
                    dragItem.UpdateItem(itemInv);
                }
            }

            if (((LabelUserFightTag)target.Tag).Item != null)
                ((LabelUserFightTag)target.Tag).Item.UpdateItem(true);

            // The source is copied again so the event carries the ItemType and DropLabel set
            // above. The target copy stays the one taken before the swap.
            savedSource = sourceItem.Copy();

            // The event is raised only when a listener is attached, and it carries the source
            // copy and the target copy taken before the swap.
            if (SortitionRacerChanged != null)
            {
                RacerPositionChangedEventArgs args = new RacerPositionChangedEventArgs();
                args.Source = savedSource;
                args.Target = savedTarget;
                SortitionRacerChanged(this, args);
            }
        }

        #endregion

        private void lRacer_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Marks the tunnelling drag-over as handled, so the bubbling DragOver handlers on this
            // element do not run during the drag.
            e.Handled = true;
        }

        /// <summary>
        /// Odstraní závodníka ze zápasu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Smazat_Click(object sender, System.EventArgs e)
        {
            // je povoleno?
            if (this.canMenu == false)
                return;

            // přesunuj závodníka stejně jako by jsi přesouvall na label:
            System.Windows.Controls.Label target = this.RacerLabel;

            // zkopíruj zápas k labelu
            Fight targetFight = target.Tag == null ? null : ((LabelUserFightTag)target.Tag).Fight;

            //Nastavení aktuálni zobrazene tabule pro přesun zápasů
            int dragTable = 0;
            string dragTableStr = (target.Name.Length <= 5) ? string.Empty : target.Name.Substring(5);
            Int32.TryParse(dragTableStr, out dragTable);

            // --------------------------------------------- ODSTRANĚNÍ ZÁVODNÍKA Z VYTVOŘENÍ ZÁPASU ---------------------
            LabelUserFightTag tag = (LabelUserFightTag)target.Tag;
            // The racer is replaced by a placeholder while the fight and the item are kept, the
            // same way as a move to a drop label.
            target.Tag = new LabelUserFightTag(tag.Fight, new ReplacementRacer(), tag.Item);
            ((LabelUserFightTag)target.Tag).ChangeType = SortitionRacerChangeType.Delete;

            // Blank text keeps the label's height while it shows no name; unlike the drop handler,
            // this path raises no SortitionRacerChanged event.
            target.Content = "              ";


            // The item is refreshed so the fight reflects the removed racer.
            if (((LabelUserFightTag)target.Tag).Item != null)
                ((LabelUserFightTag)target.Tag).Item.UpdateItem(true);
        }
    }
}
