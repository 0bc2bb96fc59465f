namespace VelneTra.Server
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using EvidenceTranserObjects;
    using global::Sortition;
    using global::Sortition.Dto;
    using global::Sortition.Model;

    using VelneTra.Dto;
    using VelneTra.Sortition.Model;

    using ZaldaRel.Sortition.Implementation;

    /// <summary>
    /// Modifikace dat (insert, update, delete).
    /// </summary>
    internal interface IEvidenceUpdateDataFacade
    {
        /// <summary>
        /// Ulozi pozadavek na zapojeni uzivatele do turnaje
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="userDto">Zapojovany constestant.</param>
        void SaveUser(int eventId, UserDto userDto);

        /// <summary>
        /// Ulozi pokud chybi nebo edituje pokud existuje zaznam nebo udaj v daneb turnaji.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="ageCategoryDto">Konkretni kod pro vekovou kategorii.</param>
        void SaveAgeCategoryCodes(int eventId, AgeCategoryDto ageCategoryDto);

        /// <summary>
        /// Zalozi novou vekovou kategorii
        /// </summary>
        /// <param name="name">Nazev nove vytvorene vekove kategorie</param>
        /// <returns></returns>
        int SaveAgeCategory(string name);

        /// <summary>
        /// Zalozi novou vahovou kategorii.
        /// </summary>
        /// <param name="name">Nazev nove vytvorene vahove kategorie.</param>
        /// <param name="ageCategoryId">Id veekve kategorie.</param>
        /// <param name="currentEventId"> </param>
        /// <returns></returns>
        int SaveWeightCategory(string name, int ageCategoryId, int currentEventId);

        /// <summary>
        /// Ulozi vekovou kategorii pro turnaj.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="categoryId">Id kategorie.</param>
        void SaveAgeCategoryForEvent(int eventId, int categoryId);

        /// <summary>
        /// Smaze kod vekove kategorie v danem turnaji.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        void DeleteAgeCategoryCodes(int eventId);

        /// <summary>
        /// Ziska vsechny prihlasene zavoudnky v danem turnaji.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <returns>
        /// The <see cref="ObservableCollection"/>.
        /// </returns>
        ObservableCollection<UserDto> GetAllRegistered(int eventId);

        /// <summary>
        /// Ziska prihlasene zavodniky v danem turnaji a definovane vekove kategorii.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="ageCategoryId">Id vekove kategorie.</param>
        /// <returns>
        /// The <see cref="ObservableCollection"/>.
        /// </returns>
        ObservableCollection<UserDto> GetRegistered(int eventId, int ageCategoryId);

        /// <summary>
        /// Ziska prihlasene zavodniky v danem turnaji a definovane vekove kategorii.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="ageCategoryId">Id vekove kategorie.</param>
        /// <param name="weightCategoryId">Id vahove kategorie.</param>
        /// <returns>
        /// The <see cref="ObservableCollection"/>.
        /// </returns>
        ObservableCollection<UserDto> GetRegistered(int eventId, int ageCategoryId, int weightCategoryId);

        /// <summary>
        /// List existujici kody pro vekove kategorie v zadanem turnaji.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <returns>
        /// </returns>
        IDictionary<int, string> GetAgeCategoryCodes(int eventId);

        /// <summary>
        /// Smazani zapojeni uzivatele do turnaje.
        /// </summary>
        /// <param name="userRegistrationId">Id registrovaneho usera.(Id zapojeni).</param>
        void DeleteUser(int userRegistrationId);

        /// <summary>
        /// Smaze registreovaneho uzivatele v turnaji pokud existuje.
        /// </summary>
        /// <param name="userId">Id uzivatele z tabulky usera.</param>
        void DeleteUserByUserId(int userId);

        /// <summary>
        /// Zmena udaju registrovaneho uzivatele(KG,trener,oddil,kratke jmeno).
        /// </summary>
        /// <param name="userDto">Uzivatelkska data.</param>
        void UpdateUser(UserDto userDto);

        /// <summary>
        /// Ziska udaje o synchronizaci.
        /// </summary>
        /// <returns></returns>
        ObservableCollection<SynchronizationInfoDto> GetSynchronizationInfos();
        
        /// <summary>
        /// Ulozeni zapasu.
        /// </summary>
        /// <param name="weightCategorySortiton">Vahova kategorie k ulozeni.</param>
        int SaveSortition(SortitionInfo weightCategorySortiton);

        /// <summary>
        /// Vlozit vysledek zapasu
        /// </summary>
        /// <param name="sortitionId">Id sortovani</param>
        /// <param name="fightResult">Vysledek zapasu</param>
        void SaveSortitionFight(int sortitionId, FightResultDto fightResult);

        /// <summary>
        /// Ziska sortovani vah.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="ageCategoryId">Id vekove kategorie.</param>
        /// <param name="weightCategoryId">Id vahove kategorie.</param>
        /// <returns>Sortice vah.</returns>
        ISortition GetSortition(int eventId, int ageCategoryId, int weightCategoryId);

        /// <summary>
        /// Smaze sortovani vah.
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <param name="ageCategoryId">Id vekove kategorie.</param>
        /// <param name="weightCategoryId">Id vahove kategorie.</param>
        void DeleteSortition(int eventId, int ageCategoryId, int weightCategoryId);

        /// <summary>
        /// Smaze vytvoreny los na datab. urovni.
        /// </summary>
        /// <param name="sortition">Los k smazani</param>
        void DeleteSortition(ISortition sortition);

        /// <summary>
        /// Vlozi vysledek zapasu.
        /// </summary>
        /// <param name="fight">Zapas s vysledkem .</param>
        void InsertFightResult(Fight fight);

        /// <summary>
        /// Updates the order of the user in sortition for given event and category.
        /// </summary>
        /// <param name="userDto">Uzivatel</param>
        void UpdateUserOrder(UserDto userDto);

        /// <summary>
        /// Updates the fight racer with new information and change type. Used in new sortition system.
        /// </summary>
        /// <param name="sortitionId">The sortition id.</param>
        /// <param name="fightId">The fight id.</param>
        /// <param name="racersPosition">The racer position.</param>
        /// <param name="racerId">The racer id.</param>
        void UpdateFightRacer(int sortitionId, int fightId, FightRacerPosition racersPosition, int racerId);

        /// <summary>
        /// Updates the sortition.
        /// </summary>
        /// <param name="iSortition">The sortition to be updated.</param>
        void UpdateSortition(ISortition iSortition);

        /// <summary>
        /// Updates the settings to the file
        /// </summary>
        /// <param name="setting"></param>
        void UpdateSettings(SettingDto setting);

        /// <summary>
        /// Ziska vsechny  hodnoty ze souboru.
        /// </summary>
        /// <returns>Hodnoty nastaveni aplikace</returns> 
        ObservableCollection<SettingDto> GetSettings(int eventId);

        /// <summary>
        /// Vlozi vysledky sortice do databaze
        /// </summary>
        /// <param name="sortition">sortice</param>
        void SaveSortitionResults(ISortition sortition);

        /// <summary>
        /// Ziska vysledky sortice z databaze
        /// </summary>
        /// <param name="eventId">id turnaje</param>
        /// <param name="sortitionId">id sortice</param>
        /// <returns></returns>
        ObservableCollection<WinnerOrderDto> GetSortitionResults(int eventId, int sortitionId);

        /// <summary>
        /// Ziska verzi databaze
        /// </summary>
        /// <returns></returns>
        string GetDbVersion();

        /// <summary>
        /// Method that saves that saves info to database that sortition is locked.
        /// </summary>
        /// <param name="sortitionId"></param>
        void SaveSortitionClosed(int sortitionId);

        /// <summary>
        /// Metoda pro ulozeni zmen do databaze v opravovacim sorticku.
        /// </summary>
        /// <param name="sortId">Id sortu jehoz opravovacku chceme editovat</param>
        /// <param name="round">Round k ulozeni</param>
        /// <param name="sortitionType">Typ sortice</param>
        void UpdateFinalRound(int sortId, Round round, SortitionType sortitionType);

        /// <summary>
        /// Updatuje jmeno kategorie na zadanem id pro event
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="eventId"></param>
        /// <param name="newName">Jmeno opravtvene kategorie, pro kerou se updatuje zaznam v tabulce Age nebo Weight Category</param>
        void UpdateWeightCategoryName(int categoryId, int eventId, string newName);
    }
}
