/*
 * Holds application-wide state as a lazily created singleton: the current event, two flags, the
 * evidence facade and a sortition factory. GetInstance builds the single instance. Building it
 * runs the field initializers, which fetch the facade and call GetSortitionFactory, so sortition
 * systems and configurations are loaded at that moment. Any failure there surfaces from the first
 * GetInstance call. PrintTempPath reads the application settings on every access instead of
 * caching them.
 */
using System;
using System.Configuration;
using VelneTra.Server;
using ZaldaRel.Sortition.Interfaces;
using EvidenceTranserObjects;
using System.Collections.Generic;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Implementation;

namespace VelneTra.Context
{
    internal class AppContext
    {

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(AppContext));
        private readonly IEvidenceFacade evidenceFacadeInst = VelneTra.Server.EvidenceFacade.GetInstance();
        private const string USE_DIRECT_PRINTING_PARM = "UseDirectPrinting";
        private const string PRINT_TMP_PATH = "PrintTmpPath";
        /// <summary>
        /// Built once per instance, during construction, by GetSortitionFactory below.
        /// </summary>
        private readonly ISortitionFactory sortitionFactory = GetSortitionFactory();

        private EventDto currentEvent;
        private readonly NavigationController navigationController;
        /// <summary>
        /// The field is volatile so that a thread skipping the lock in GetInstance reads a fully
        /// published instance rather than a stale null.
        /// </summary>
        private static volatile AppContext  instance = null;
        private static object syncRoot = new Object();

        private bool manualRegistration;

        private bool runAsAdministrator;

        private AppContext()
        {
           
        }

        public static AppContext GetInstance()
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    // Checked again inside the lock because two threads may both have seen null
                    // above; only the first one to take the lock creates the instance.
                    if (instance == null)
                        instance = new AppContext();
                }
            }
            return instance;
        }

        public bool ManualRegistration
        {
            get { return manualRegistration; }
            set { manualRegistration = value; }
        }

        public bool RunAsAdministrator
        {
            get { return runAsAdministrator; }
            set { runAsAdministrator = value; }
        }

        public EventDto CurrentEvent
        {
            get
            {
                return currentEvent;
            }
            set
            {
                currentEvent = value;
            }
        }

        public int? CurrentEventId
        {
            get
            {
                // Null when no event is selected; otherwise the current event's Id.
                return CurrentEvent == null ? null : CurrentEvent.Id;
            }
        }
       
        public IEvidenceFacade EvidenceFacade
        {
            get
            {
                return evidenceFacadeInst;
            }
        }

        public ISortitionFactory SortitionFactory
        {
            get { return sortitionFactory; }
        }

        /// <summary>
        /// Prefix pro tisk
        /// </summary>
        public  string PrintTempPath
        {
            get
            {
                try
                {
                    return ConfigurationManager.AppSettings[PRINT_TMP_PATH];
                }
                catch(Exception e)
                {
                    // Any exception while reading the setting is logged as a warning, and the
                    // getter returns a fixed temp directory instead of throwing.
                    logger.Warn(String.Format("Nelze nacist parameter {0}, prosim zkontrolujte konfiguraci. ", PRINT_TMP_PATH), e);
                    return "c:\\temp\\";
                }

            }
        }

        private static ISortitionFactory GetSortitionFactory()
        {
            // Capacity is 1 because the factory receives exactly one entry: the combined sortition
            // systems under the key CombinedSortitionSystem.
            IDictionary<string, object> factoryParams = new Dictionary<string, object>(1);
            IList<CombinedSortitionSystem> systems = VelneTra.Server.EvidenceFacade.GetInstance().GetCombinedSortitionSystems();
            IList<SortitionConfiguration> configurations = VelneTra.Server.EvidenceFacade.GetInstance().GetSortitionConfigurations();
            factoryParams.Add("CombinedSortitionSystem", systems);
            global::Sortition.Implementation.SortitionFactory sortitionFactory = new global::Sortition.Implementation.SortitionFactory(configurations, factoryParams);
            return sortitionFactory;
        }
    }
}
