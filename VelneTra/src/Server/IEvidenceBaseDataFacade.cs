namespace VelneTra.Server
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using EvidenceTranserObjects;

    using global::Sortition;
    using VelneTra.Dto;
    using ZaldaRel.Sortition.Implementation;
    using ZaldaRel.Sortition.Implementation.Combined;

    /// <summary>
    /// Metody pro ziskani dat o jiz definovanych objektech.
    /// </summary>
    internal interface IEvidenceBaseDataFacade
    {
        /// <summary>
        /// Ziska kolekci definovanych turnaju.
        /// </summary>
        /// <returns>
        /// The <see cref="ObservableCollection{T}"/>.
        /// </returns>
        ObservableCollection<EventDto> GetEvents();

        /// <summary>
        /// Ziska usera z databaze.
        /// </summary>
        /// <param name="userId">Id usera.</param>
        /// <returns></returns>
        UserDto GetUser(int userId);

        /// <summary>
        /// Vrati seznam registrovanych uzivatelu podle zadanych filtru (prijmeni, jmeno, datum narozeni)
        /// </summary>
        /// <param name="lastName">Prijmeni uzivatele</param>
        /// <param name="firstName">Jmeno uzivatele</param>
        /// <param name="dateOfBirth">Datum narozeni uzivatele</param>
        /// <returns></returns>
        IList<UserDto> GetUsers(string lastName, string firstName, DateTime? dateOfBirth);

        /// <summary>
        /// Vrati seznam registrovanych uzivatelu podle zadanych filtru (prijmeni, jmeno)
        /// </summary>
        /// <param name="lastName">Prijmeni uzivatele</param>
        /// <param name="firstName">Jmeno uzivatele</param>
        /// <returns></returns>
        IList<UserDto> GetUsers(string lastName, string firstName);

        /// <summary>
        /// Vrati seznam registrovanych uzivatelu podle zadanych filtru (prijmeni, jmeno, rok narozeni)
        /// </summary>
        /// <param name="lastName">Prijmeni uzivatele</param>
        /// <param name="firstName">Jmeno uzivatele</param>
        /// <param name="yearOfBirth">Rok narozeni uzivatele</param>
        /// <returns></returns>
        IList<UserDto> GetUsers(string lastName, string firstName, int yearOfBirth);

        /// <summary>
        /// Ziska turnaj .
        /// </summary>
        /// <param name="eventId">Id turnaje.</param>
        /// <returns>
        /// Instance <see cref="EventDto"/>.
        /// </returns>
        EventDto GetEvent(int eventId);

        /// <summary>
        /// Ziska vekove kategorie.
        /// </summary>
        /// <returns>
        /// The <see cref="ObservableCollection"/>.
        /// </returns>
        ObservableCollection<AgeCategoryDto> GetAgeCategories();

        /// <summary>
        /// Ziska vekovou kategori podle Id.
        /// </summary>
        /// <param name="ageCategoryId">Id veekve kategorie.</param>
        /// <returns>
        /// Instance <see cref="AgeCategoryDto"/>.
        /// </returns>
        AgeCategoryDto GetAgeCategory(int ageCategoryId);

        /// <summary>
        /// Ziska vahovou kategorii dle Id.
        /// </summary>
        /// <param name="weightCategoryId">Id vahove kategorie.</param>
        /// <returns>
        /// Instance <see cref="WeightCategoryDto"/>.
        /// </returns>
        WeightCategoryDto GetWeightCategory(int weightCategoryId);

        /// <summary>
        /// Gets the diploma.
        /// </summary>
        /// <param name="diplomaId">The diploma id.</param>
        /// <returns>Pole bytu s diplomem.</returns>
        byte[] GetDiploma(int diplomaId);

        /// <summary>
        /// Ziska vsechny kombinovane sortice.
        /// </summary>
        /// <returns>Vsechny kombinovane sortice.</returns>
        IList<CombinedSortitionSystem> GetCombinedSortitionSystems();

        /// <summary>
        /// Ziska konfigurace sorticnich systemu .
        /// </summary>
        /// <returns>Konfigurace sorticnich systemu.</returns>
        IList<SortitionConfiguration> GetSortitionConfigurations();

        /// <summary>
        /// Looks up if racer/user is already registered at event
        /// </summary>
        /// <param name="enentId"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        bool IsUserRegistered(int enentId, UserDto user);
    }
}
