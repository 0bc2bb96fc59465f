using EvidenceTranserObjects;
using Sortition.Model;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Implementation.SingleElimination.Mappers;
using ZaldaRel.Sortition.Model;
using Sortition.Dto;
using Sortition.Implementation.SingleElimination;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace ZaldaRel.Sortition.Implementation.SingleElimination {

    /// <summary>
    /// Builder klasa budująca obiekt Sortition
    /// </summary>
    public class SingleEliminationSortitionBuilder : BaseSortitionBuilder {
        //kolejność użytkowników zapewniająca nam taki sam ich rozstawienie we wszystkich przypadkach
        static List<string> groupOrdering = new List<string> { "D", "B", "C", "A" };

        readonly SingleEliminationSortition sortition;
        /// <summary>
        /// Obiekt sortition na którym będą wykonywane wszelkie operacje
        /// </summary>
        public SingleEliminationSortition Sortition {
            get { return sortition; }
        }

        /// <summary>
        /// Konstruktor tworzący Builder
        /// </summary>
        /// <param name="sortition">sortition wymagane do budowy</param>
        public SingleEliminationSortitionBuilder(SingleEliminationSortition sortition)
            : base() {
            this.sortition = sortition;
        }

        /// <summary>
        /// Metoda dopełniająca listę użytkowników niepotrzebnymi użytkownikami - brakujące miejsca zajmą tzw. nulloużytkownicy
        /// </summary>
        public void CompleteRacersList() {
            //wyliczamy ilu mamy zawodników (ilu jest poprawnych)
            //na tej liście wyświetlimy ich jako puste miejsca
            if (racers.Count <= 2) {
                throw new BadSortitionConfigurationException("Cannot create single elimination sortition with 2 or less racers.");
            }
            int val = 2;
            int nullRacers = 0;
            int tempValue = 2;

            // The loop tries 4, 8, 16 and so on and stops at the first size that is at least the
            // racer count. The growth has no upper limit; the factory accepts at most 64.
            do {
                tempValue = (int)Math.Pow(2, val);
                val++;
            } while (racers.Count > tempValue);
            if (racers.Count < tempValue) {
                nullRacers = tempValue - racers.Count;
            }

            // Both names refer to the same list, so the null racers added below also appear in
            // shuffeledRacers.
            shuffeledRacers = racers;
            for (int j = 0; j < nullRacers; j++) {
                racers.Add(new NullRacer());
            }
        }

        /// <summary>
        /// Metoda wypełnia walki, które ze względu na nullużytkownika nie zostaną dopełnione przez użytkowników i dla obu zawodników będzie nulluser. 
        /// Uzupełnia też walki poprawkowe pustymi zawodnikami, aby nie została wykasowana walka drabinka walki głównej, gdzie w poprawkach był nulluser, 
        /// natomiast powinien być ustawniony zwycięzca
        /// </summary>
        internal void FinishUncompleteFights() {
            foreach (Fight fight in Sortition.Rounds[0].Fights) {
                if (fight.FightResult == null) {
                    if (fight.Racer1 is NullRacer || fight.Racer2 is NullRacer) {
                        fight.FightResult = new FightResultDto {
                            ResultLoserType = FightLoserResultType.NullUser,
                            ResultType = FightResultType.NoneOponent,
                            FightId = fight.Id,
                            LoserPoints = 0,
                            WinnerPoints = 0,
                            Loser = new NullRacer(),
                            Winner = fight.Racer1 is NullRacer ? fight.Racer2 : fight.Racer1
                        };
                        // Only the 8-racer bracket copies the null loser into its correction fight
                        // here. Other sizes get that through their own correction handling.
                        if (Sortition.CorrectionSortition != null) {
                            if (Sortition is SingleEliminationSortition8) {
                                var map = CorrectionFightMapper8.CorrectionMapping;
                                if (map.ContainsKey(fight.Sequence)) {
                                    var m = map[fight.Sequence];
                                    var f = Sortition.CorrectionSortition.Fights.Where(cFight => cFight.Sequence == m.Item1).SingleOrDefault();
                                    Debug.Assert(f != null);
                                    if (m.Item2 == 1) {
                                        f.Racer1 = fight.FightResult.Loser;
                                    } else {
                                        f.Racer2 = fight.FightResult.Loser;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Metoda dokonuje transformacji i konwersji list zawodników rozstawionych - przechodzi istniejące walki w celu wypełnienia ich rozstawionymi zawodnikami 
        /// nie rozstawionych zawodników i całkowitego wypełnienia fights
        /// </summary>
        public void FillUsers() {
            // A single racer with a positive SortitionNumber switches the whole draw to the seeded
            // strategy. A 4-place bracket has no seed mapping, so its racers are always placed as
            // unseeded.
            bool isSeeded = racers.Where(r => r.SortitionNumber > 0).ToList().Count > 0 && !(sortition is SingleEliminationSortition4);

            IFillRacerStrategy strategy;
            if (isSeeded) {
                strategy = new SeededRacersStrategy(sortition);
            } else {
                strategy = new NoSeededRacersStrategy(sortition);
            }
            strategy.Racers = ShuffeledRacers;
            
            strategy.FillRacers();
        }

        /// <summary>
        /// Metoda wypełnia walki pierwszej rundy zawodnikami nie rozstawionymi - zawodnicy są grupowani według klubu i ułożeni sekwencyjnie na walce, 
        /// która zaczyna się w rundzie pierwszej.
        /// </summary>
        void FillNotSeededUsers() {
            // The largest clubs are placed first, while most first-round slots are still open.
            // This makes it easier to keep clubmates from meeting in round one.
            var notSeededUserGrouping = racers.Where(racer => !(racer is NullRacer) && racer.SortitionNumber == 0).GroupBy(racer => new { racer.ClubId, racer.Club }).OrderByDescending(groupedUser => groupedUser.Count()).Select(groupedUser => new {
                Key = groupedUser.Key,
                Count = groupedUser.Count(),
                Content = groupedUser
            });
            foreach (var ungroupedUsers in notSeededUserGrouping) {
                // Open fights are fetched again for each club, so slots filled by the previous
                // club are left out.
                var fights = sortition.Rounds[0].Fights.Where(f => f.Racer1 == null || f.Racer2 == null).OrderBy(f => ((SingleEliminationFight)f).Position1).ToList();
                foreach (var racer in ungroupedUsers.Content) {
                    for (int i = 0; i < fights.Count; i++) {
                        var fight = fights[i];

                        if (fight.Racer1 == null) {
                            if (fight.Racer2 != null) {
                                // A racer is put next to an opponent only if they come from
                                // different clubs. If every open slot faces a clubmate, the racer
                                // is not placed at all.
                                if (fight.Racer2.Club != racer.Club) {
                                    fight.Racer1 = racer.Copy();
                                    break;
                                } else {
                                    continue;

                                }
                            } else {
                                fight.Racer1 = racer.Copy();
                                break;
                            }
                        } else if (fight.Racer2 == null) {

                            if (fight.Racer1 != null) {
                                if (fight.Racer1.Club != racer.Club) {
                                    fight.Racer2 = racer.Copy();
                                    break;
                                } else {
                                    continue;
                                }
                            } else {
                                fight.Racer2 = racer.Copy();
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Metoda dopełnia walki pierwszej rundy nullużytkownikami. Metoda zapewnia rozstawienie nulli tak aby tworzyły w drabince pustą ćwiartkę i przeciwieństwo ćwiartki.
        /// </summary>
        /// <param name="sortitionGrouping">lista zawierająca informacje o nullużytkownikach</param>
        void FillNullRacers(Dictionary<string, IList<Tuple<int, int>>> sortitionGrouping) {
            // The count of null racers equals the empty slots: two per first-round fight minus the
            // racers listed. It is 0 when the bracket is full.
            int nullsCount = sortition.Rounds[0].Fights.Count * 2 - racers.Count;
            if (nullsCount == 0) {
                return;
            }
            for (int i = 0; i < nullsCount; i++) {
                // Null racers are spread in the order D, B, C, A, one group at a time. Within each
                // group, consecutive positions fall in the same fight index.
                AddNullUser(i + 1, sortitionGrouping[groupOrdering[i % 4]]);
            }
        }

        /// <summary>
        /// Pomocnicza metoda dodająca nulluzytkownika na danej walce
        /// </summary>
        /// <param name="racerPosition">pozycja gdzie ma trafić nulluzytkownik</param>
        /// <param name="groupFights">groupa dla której będziemy dodawać nulluser-a</param>
        void AddNullUser(int racerPosition, IList<Tuple<int, int>> groupFights) {
            // This uses integer division. Positions 1 to 3 give fight 1 and 4 to 7 give fight 2,
            // so the first group fight receives three positions.
            int fightNumber = (racerPosition / 4) + 1;
            int fightSequence = groupFights[fightNumber - 1].Item2;
            // Null racers always go into the Racer2 slot of the fight whose Position2 matches the
            // group's sequence. That slot must still be empty.
            var fight = sortition.Fights.Where(f => ((SingleEliminationFight)f).Position2 == fightSequence).FirstOrDefault() as SingleEliminationFight;
            Debug.Assert(fight != null);
            Debug.Assert(fight.Racer2 == null);
            fight.Racer2 = new NullRacer();
        }

        /// <summary>
        /// Pomocnicza metoda ustawiająca nieseedowanego użytkownika na odpowiednią walkę
        /// </summary>
        /// <param name="racer">nierozstawiony użytkownik </param>
        void FillNotSeededRacer(UserDto racer) {
            // Racer1 slots are filled before any Racer2 slot, in the order of the fights.
            var fight = sortition.Rounds[0].Fights.Where(f => ((SingleEliminationFight)f).Racer1 == null && ((SingleEliminationFight)f).Position1 > 0).FirstOrDefault() as SingleEliminationFight;
            if (fight == null) {
                fight = sortition.Rounds[0].Fights.Where(f => ((SingleEliminationFight)f).Racer2 == null && ((SingleEliminationFight)f).Position2 > 0).FirstOrDefault() as SingleEliminationFight;
            }

            Debug.Assert(fight != null);

            if (fight.Racer1 == null) {
                fight.Racer1 = racer;
            } else {
                fight.Racer2 = racer;
            }
        }

        /// <summary>
        /// Metoda odtwarzająca pozycje (walkę i pozycje na walce) dla rozstawionych zawodników
        /// </summary>
        /// <param name="mapping">mapping zawodników na pozycjach</param>
        /// <param name="racer">zawodnik dla którego jest szukana walka</param>
        void FillSeededRacer(Dictionary<int, IList<int>> mapping, EvidenceTranserObjects.UserDto racer) {
            // The racer's SortitionNumber must be a key in the mapping. The listed positions are
            // tried in order, and the first empty one wins.
            var positions = mapping[racer.SortitionNumber];
            bool filled = false;
            for (int j = 0; j < positions.Count; j++) {
                var fight = sortition.Fights.Where(f => ((SingleEliminationFight)f).Position1 == positions[j] || ((SingleEliminationFight)f).Position2 == positions[j]).FirstOrDefault() as SingleEliminationFight;

                Debug.Assert(fight != null);

                if (fight.Position1 == positions[j] && fight.Racer1 == null) {
                    fight.Racer1 = racer;
                    filled = true;
                } else if (fight.Position2 == positions[j] && fight.Racer2 == null) {
                    fight.Racer2 = racer;
                    filled = true;
                }
                if (filled) {
                    break;
                }

            }
            // If every candidate position is already taken, an exception is thrown; the racer is
            // never left unplaced.
            if (!filled) {
                throw new InvalidOperationException(string.Format("The fight for user with Sortition number {0} could not be found.", racer.SortitionNumber));
            }
        }

        /// <summary>
        /// Metoda zwracająca grupująca walki
        /// </summary>
        /// <returns></returns>
        Dictionary<string, IList<Tuple<int, int>>> GetGrouping() {
            // The result is null for any bracket size other than 8, 16, 32 or 64, including the
            // 4-racer type.
            Dictionary<string, IList<Tuple<int, int>>> grouping = null;

            if (sortition is SingleEliminationSortition8) {
                grouping = SingleEliminationMapper8.Groups;
            } else if (sortition is SingleEliminationSortition16) {
                grouping = SingleEliminationMapper16.Groups;
            } else if (sortition is SingleEliminationSortition32) {
                grouping = SingleEliminationMapper32.Groups;
            } else if (sortition is SingleEliminationSortition64) {
                grouping = SingleEliminationMapper64.Groups;
            }
            return grouping;
        }
    }
}
