using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using VelneTra.Context;
using VelneTra.Localization;
using VelneTra.Server;
using EvidenceTranserObjects;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for WelcomeScreenView.xaml
    /// </summary>
    public partial class WelcomeScreenView : UserControl , IRefresheable
    {
        readonly AppContext appContext = AppContext.GetInstance();

        public WelcomeScreenView()
        {
            InitializeComponent();

            // Data is reloaded every time the control is loaded, not only once.
            Loaded += (s, e) => { LoadData(); };
        }

        private void LoadData()
        {
            ObservableCollection<SynchronizationInfoDto> infos = appContext.EvidenceFacade.GetSynchronizationInfos();

            // Without history the label keeps its previous text, and a null list clears the grid.
            // The newest synchronization comes first.
            if (infos != null && infos.Count > 0)
            {
                PART_LastSynchronizationDate.Text = string.Format(AppLocalizationManager.GetString("LastDataSynchronization"),
                             infos[0].StartDate);
            }

            PART_History.ItemsSource = infos;
        }

        /// <summary>
        /// Reloading is the same as the first load.
        /// </summary>
        public void RefreshData()
        {
            LoadData();
        }
    }
}
