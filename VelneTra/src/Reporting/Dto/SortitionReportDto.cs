/*
 * Builds a flat, serializable report model for one sortition. The constructor copies the weight
 * and age categories from a SortitionInfo, turns every Fight into a FightReportDto and stores it
 * in a dictionary keyed by the fight's Sequence. The eighty numbered properties read that
 * dictionary by fixed number through GetFight. A report can therefore bind to Fight1 through
 * Fight80 directly, without iterating a collection. The title, subtitle and event properties are
 * not touched by the constructor. The caller sets them after construction.
 */
using System;
using System.Collections.Generic;
using EvidenceTranserObjects;
using Sortition.Model;
using ZaldaRel.Sortition.Model;
using VelneTra.Dto;

namespace VelneTra.Reporting.Dto
{
    /// <summary>
    /// Marked [Serializable] so the whole object graph, including the private fight dictionary, can
    /// be serialized; the referenced DTO types must also be serializable for that to succeed.
    /// </summary>
    [Serializable()]
    public class SortitionReportDto
    {
        /// <summary>
        /// Holds the converted fights keyed by Fight.Sequence, which is the same number the FightN
        /// properties use to look them up. It is filled once in the constructor and not changed
        /// afterwards by this class.
        /// </summary>
        private IDictionary<int, FightReportDto> fights = new Dictionary<int, FightReportDto>();

        /// <summary>
        /// Everything is computed eagerly here, so later changes to the SortitionInfo or its fights
        /// do not show up in this report object.
        /// </summary>
        public SortitionReportDto(SortitionInfo sortitionInfo)
        {
            // Only the parent age category is taken, not any more specific category the
            // SortitionInfo might carry.
            WeightCategory = sortitionInfo.WeightCategory;
            AgeCategory = sortitionInfo.ParentAgeCategory;
            // Fights are added in the order the sortition lists them; that order does not matter,
            // because lookup is by Sequence only.
            foreach (Fight f in sortitionInfo.Sortition.Fights)
            {
                // Dictionary.Add throws ArgumentException if two fights share a Sequence, so
                // construction fails rather than silently keeping one of them.
                fights.Add(f.Sequence, convert(f));
            }
        }

        /// <summary>
        /// This and the three title properties below are plain text for the report header, left
        /// null unless the caller assigns them.
        /// </summary>
        public string WindowTitle { get; set; }
       
        public string ReportTitle { get; set; }

        public string ReportSubtitle1 { get; set; }

        public string ReportSubtitle2 { get; set; }

        /// <summary>
        /// Not derived from the SortitionInfo; stays null until the caller sets it.
        /// </summary>
        public EventDto Event { get; set; }

        public WeightCategoryDto WeightCategory { get; set; }

        public AgeCategoryDto AgeCategory { get; set; }

        #region Fights

        /// <summary>
        /// Each FightN property maps the literal number N to a Sequence value. A fight with
        /// Sequence 81 or above, or 0 or below, is still stored but has no property that exposes
        /// it.
        /// </summary>
        public FightReportDto Fight1
        {
            get
            {
                return GetFight(1);
            }
        }

        /// <summary>
        /// Same pattern as Fight1. A Sequence that is absent, for example when a bracket only has
        /// 15 fights, yields a blank FightReportDto instead of null, so report fields bound to
        /// Fight16 and later render empty.
        /// </summary>
        public FightReportDto Fight2
        {
            get
            {
                return GetFight(2);
            }
        }

        public FightReportDto Fight3
        {
            get
            {
                return GetFight(3);
            }
        }

        public FightReportDto Fight4
        {
            get
            {
                return GetFight(4);
            }
        }

        public FightReportDto Fight5
        {
            get
            {
                return GetFight(5);
            }
        }

        public FightReportDto Fight6
        {
            get
            {
                return GetFight(6);
            }
        }

        public FightReportDto Fight7
        {
            get
            {
                return GetFight(7);
            }
        }

        public FightReportDto Fight8
        {
            get
            {
                return GetFight(8);
            }
        }

        public FightReportDto Fight9
        {
            get
            {
                return GetFight(9);
            }
        }

        public FightReportDto Fight10
        {
            get
            {
                return GetFight(10);
            }
        }

        public FightReportDto Fight11
        {
            get
            {
                return GetFight(11);
            }
        }

        public FightReportDto Fight12
        {
            get
            {
                return GetFight(12);
            }
        }

        public FightReportDto Fight13
        {
            get
            {
                return GetFight(13);
            }
        }

        public FightReportDto Fight14
        {
            get
            {
                return GetFight(14);
            }
        }

        public FightReportDto Fight15
        {
            get
            {
                return GetFight(15);
            }
        }

        public FightReportDto Fight16
        {
            get
            {
                return GetFight(16);
            }
        }

        public FightReportDto Fight17
        {
            get
            {
                return GetFight(17);
            }
        }

        public FightReportDto Fight18
        {
            get
            {
                return GetFight(18);
            }
        }

        public FightReportDto Fight19
        {
            get
            {
                return GetFight(19);
            }
        }

        public FightReportDto Fight20
        {
            get
            {
                return GetFight(20);
            }
        }

        public FightReportDto Fight21
        {
            get
            {
                return GetFight(21);
            }
        }

        public FightReportDto Fight22
        {
            get
            {
                return GetFight(22);
            }
        }

        public FightReportDto Fight23
        {
            get
            {
                return GetFight(23);
            }
        }

        public FightReportDto Fight24
        {
            get
            {
                return GetFight(24);
            }
        }

        public FightReportDto Fight25
        {
            get
            {
                return GetFight(25);
            }
        }

        public FightReportDto Fight26
        {
            get
            {
                return GetFight(26);
            }
        }

        public FightReportDto Fight27
        {
            get
            {
                return GetFight(27);
            }
        }

        public FightReportDto Fight28
        {
            get
            {
                return GetFight(28);
            }
        }

        public FightReportDto Fight29
        {
            get
            {
                return GetFight(29);
            }
        }

        public FightReportDto Fight30
        {
            get
            {
                return GetFight(30);
            }
        }

        public FightReportDto Fight31
        {
            get
            {
                return GetFight(31);
            }
        }

        public FightReportDto Fight32
        {
            get
            {
                return GetFight(32);
            }
        }

        public FightReportDto Fight33
        {
            get
            {
                return GetFight(33);
            }
        }

        public FightReportDto Fight34
        {
            get
            {
                return GetFight(34);
            }
        }

        public FightReportDto Fight35
        {
            get
            {
                return GetFight(35);
            }
        }

        public FightReportDto Fight36
        {
            get
            {
                return GetFight(36);
            }
        }

        public FightReportDto Fight37
        {
            get
            {
                return GetFight(37);
            }
        }

        public FightReportDto Fight38
        {
            get
            {
                return GetFight(38);
            }
        }

        public FightReportDto Fight39
        {
            get
            {
                return GetFight(39);
            }
        }

        public FightReportDto Fight40
        {
            get
            {
                return GetFight(40);
            }
        }

        public FightReportDto Fight41
        {
            get
            {
                return GetFight(41);
            }
        }

        public FightReportDto Fight42
        {
            get
            {
                return GetFight(42);
            }
        }

        public FightReportDto Fight43
        {
            get
            {
                return GetFight(43);
            }
        }

        public FightReportDto Fight44
        {
            get
            {
                return GetFight(44);
            }
        }

        public FightReportDto Fight45
        {
            get
            {
                return GetFight(45);
            }
        }

        public FightReportDto Fight46
        {
            get
            {
                return GetFight(46);
            }
        }

        public FightReportDto Fight47
        {
            get
            {
                return GetFight(47);
            }
        }

        public FightReportDto Fight48
        {
            get
            {
                return GetFight(48);
            }
        }

        public FightReportDto Fight49
        {
            get
            {
                return GetFight(49);
            }
        }

        public FightReportDto Fight50
        {
            get
            {
                return GetFight(50);
            }
        }

        public FightReportDto Fight51
        {
            get
            {
                return GetFight(51);
            }
        }

        public FightReportDto Fight52
        {
            get
            {
                return GetFight(52);
            }
        }

        public FightReportDto Fight53
        {
            get
            {
                return GetFight(53);
            }
        }

        public FightReportDto Fight54
        {
            get
            {
                return GetFight(54);
            }
        }

        public FightReportDto Fight55
        {
            get
            {
                return GetFight(55);
            }
        }

        public FightReportDto Fight56
        {
            get
            {
                return GetFight(56);
            }
        }

        public FightReportDto Fight57
        {
            get
            {
                return GetFight(57);
            }
        }

        public FightReportDto Fight58
        {
            get
            {
                return GetFight(58);
            }
        }

        public FightReportDto Fight59
        {
            get
            {
                return GetFight(59);
            }
        }

        public FightReportDto Fight60
        {
            get
            {
                return GetFight(60);
            }
        }

        public FightReportDto Fight61
        {
            get
            {
                return GetFight(61);
            }
        }

        public FightReportDto Fight62
        {
            get
            {
                return GetFight(62);
            }
        }

        public FightReportDto Fight63
        {
            get
            {
                return GetFight(63);
            }
        }

        public FightReportDto Fight64
        {
            get
            {
                return GetFight(64);
            }
        }

        public FightReportDto Fight65
        {
            get
            {
                return GetFight(65);
            }
        }

        public FightReportDto Fight66
        {
            get
            {
                return GetFight(66);
            }
        }

        public FightReportDto Fight67
        {
            get
            {
                return GetFight(67);
            }
        }

        public FightReportDto Fight68
        {
            get
            {
                return GetFight(68);
            }
        }

        public FightReportDto Fight69
        {
            get
            {
                return GetFight(69);
            }
        }

        public FightReportDto Fight70
        {
            get
            {
                return GetFight(70);
            }
        }

        public FightReportDto Fight71
        {
            get
            {
                return GetFight(71);
            }
        }

        public FightReportDto Fight72
        {
            get
            {
                return GetFight(72);
            }
        }

        public FightReportDto Fight73
        {
            get
            {
                return GetFight(73);
            }
        }

        public FightReportDto Fight74
        {
            get
            {
                return GetFight(74);
            }
        }

        public FightReportDto Fight75
        {
            get
            {
                return GetFight(75);
            }
        }

        public FightReportDto Fight76
        {
            get
            {
                return GetFight(76);
            }
        }

        public FightReportDto Fight77
        {
            get
            {
                return GetFight(77);
            }
        }

        public FightReportDto Fight78
        {
            get
            {
                return GetFight(78);
            }
        }

        public FightReportDto Fight79
        {
            get
            {
                return GetFight(79);
            }
        }

        /// <summary>
        /// Last fixed slot. Adding support for larger draws means adding more properties in this
        /// same pattern.
        /// </summary>
        public FightReportDto Fight80
        {
            get
            {
                return GetFight(80);
            }
        }

        #endregion

        /// <summary>
        /// Flattens a Fight into strings for display: the sequence, both racers' club, names and
        /// sortition number, the result points when a result exists, and the bracket positions for
        /// single-elimination fights. A null fight gives an empty DTO.
        /// </summary>
        private FightReportDto convert(Fight fight)
        {
            FightReportDto result = new FightReportDto();
            // Everything that dereferences the fight sits inside this check. The type test further
            // down also handles null, because the as-cast yields null.
            if (fight != null)
            {
                // Numbers are turned into strings here, so the report receives ready-to-print text
                // and needs no formatting of its own.
                result.FightSequence = fight.Sequence.ToString();

                // Racer1 and Racer2 are dereferenced without a check, so both must be set on every
                // fight that reaches this point.
                result.Racer1Club = fight.Racer1.Club;
                result.Racer1Firstname = fight.Racer1.FirstName;
                result.Racer1Lastname = fight.Racer1.LastName;
                result.Racer1Number = fight.Racer1.SortitionNumber.ToString();

                result.Racer2Club = fight.Racer2.Club;
                result.Racer2Firstname = fight.Racer2.FirstName;
                result.Racer2Lastname = fight.Racer2.LastName;
                result.Racer2Number = fight.Racer2.SortitionNumber.ToString();

                // Without a result, the point fields are not assigned and keep whatever the
                // FightReportDto constructor gives them.
                if (fight.FightResult != null)
                {
                    // The winner is matched by Id, not by reference. For example, with Winner.Id
                    // 7, Racer1.Id 7, WinnerPoints 10 and LoserPoints 3, Racer1ResultPoints
                    // becomes "10" and Racer2ResultPoints becomes "3".
                    if (fight.Racer1.Id == fight.FightResult.Winner.Id)
                    {
                        result.Racer1ResultPoints = fight.FightResult.WinnerPoints.ToString();
                        result.Racer2ResultPoints = fight.FightResult.LoserPoints.ToString();
                    }
                    else
                    {
                        // Any case where Racer1 is not the winner lands here. That includes a
                        // winner whose Id matches neither racer, which still credits Racer2 with
                        // the winner's points.
                        result.Racer2ResultPoints = fight.FightResult.WinnerPoints.ToString();
                        result.Racer1ResultPoints = fight.FightResult.LoserPoints.ToString();
                    }
                }
            }


            // Only single-elimination fights carry bracket positions. For other fight types,
            // FightPosition1 and FightPosition2 are not assigned.
            if (fight as SingleEliminationFight != null)
            {
                // The positions are converted with ToString, like the other numeric fields, so the
                // report gets text.
                result.FightPosition1 = ((SingleEliminationFight)fight).Position1.ToString();
                result.FightPosition2 = ((SingleEliminationFight)fight).Position2.ToString();
            }

            return result;
        }

        /// <summary>
        /// Returns the stored DTO for a sequence number, or a new empty one when no fight has that
        /// number.
        /// </summary>
        private FightReportDto GetFight(int key)
        {
            // ContainsKey is checked before indexing because the dictionary indexer throws
            // KeyNotFoundException for a missing key.
            if (fights.ContainsKey(key))
            {
                return fights[key];
            }
            // A fresh instance is created on every call for a missing key, so two reads of the
            // same empty slot give different objects, and changes to one are not kept.
            return new FightReportDto();
        }
    }
}
