using System;
using System.Collections.Generic;
using EvidenceTranserObjects;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Model;
using Sortition.Dto;
using Sortition.Model;


namespace Sortition
{
    /// <summary>
    /// Definice metod, ktere musi implementovat kazde sorteni
    /// </summary>
    public interface ISortition
    {
        #region Public properties
       
        int Id { get; set; }

        /// <summary>
        /// For qualification groups, this Name is the dictionary key that qualification rules refer
        /// to.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Links a stage to the sortition that contains it.
        /// </summary>
        int ParentSortitionId { get; set; }
        
        /// <summary>
        /// Sortition type
        /// </summary>
        SortitionType SortitionType { get; }

        /// <summary>
        /// Sortition system code
        /// </summary>
        string SortitionTypeCode { get; }

        /// <summary>
        /// Phase of the competition
        /// </summary>
        EventDto Event { get; set; }

        /// <summary>
        /// Age category the sortition is being held in
        /// </summary>
        AgeCategoryDto AgeCategory { get; set; }

        /// <summary>
        /// Weight category
        /// </summary>
        WeightCategoryDto WeightCategory { get; set; }

        /// <summary>
        /// List of competitors
        /// </summary>
        IList<UserDto> Racers { get; }

        /// <summary>
        /// Winners of the sortition
        /// </summary>
        IList<WinnerOrderDto> Winners { get; set; }
        
        /// <summary>
        /// List of rounds
        /// </summary>
        IList<Round> Rounds { get; }

        /// <summary>
        /// Fights of the sortition (numbers differ according to the type of sortition)
        /// </summary>
        IList<Fight> Fights { get; }
        
        /// <summary>
        /// Sortition status
        /// </summary>
        SortitionStatusEnum Status { get; }
        
        /// <summary>
        /// Changes are allowed
        /// </summary>
        bool ChangesAllowed { get; }
        
        /// <summary>
        /// Sortition has variants
        /// </summary>
        bool HasVariants { get; }
        
        /// <summary>
        /// When the sortition is closed to changes
        /// </summary>
        DateTime? Closed { get; set; } 
        #endregion

        /// <summary>
        /// Adds a new result into the sortition
        /// </summary>
        void AddResult(FightResultDto result);

        /// <summary>
        /// Event invoked when any change is made to the sortition
        /// </summary>
        event EventHandler<EventArgs> SortitionChanged;

        /// <summary>
        /// Event invoked when sortition is finished
        /// </summary>
        event EventHandler<EventArgs> SortitionFinished;

        /// <summary>
        /// Event invoked when any fight result is changed
        /// </summary>
        event EventHandler<FightResultChangeEventArgs> FightResultChanged;

        /// <summary>
        /// Event invoked when a racer of a fight is updated
        /// </summary>
        event EventHandler<FightRacerUpdatedEventArgs> FightRacerUpdated;
        /// <summary>
        /// Changes the racer at the target drawing position using the source position.
        /// </summary>
        void ChangeSortitionRacer(SortitionDrawingItem source, SortitionDrawingItem target);
    }
}
