using EvidenceTranserObjects;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Implementation.SingleElimination.Templates;
using ZaldaRel.Sortition.Model;
using Sortition;
using Sortition.Implementation.SingleElimination;
using System;
using System.Collections.Generic;
namespace ZaldaRel.Sortition.Implementation.SingleElimination {
    /// <summary>
    /// Factory dla sortition eliminacyjnej
    /// </summary>
    public static class SingleEliminationSortitionFactory {
        /// <summary>
        /// Metoda tworząca szablon sortition - funkcja wykorzystuje wzorzec Template.
        /// </summary>
        /// <param name="racers">lista zawodników które wezmą udział w zawodach</param>
        /// <param name="parms">parametry konstrukcji sortition</param>
        /// <returns></returns>
        public static SingleEliminationSortition GetSortition(IList<UserDto> racers, IDictionary<string, object> parms) {
            // The bracket size is the smallest supported size that holds the racers: exactly 4,
            // then up to 8, 16, 32 or 64. Any other count throws.
            SingleEliminationTemplate template = null;
            SingleEliminationRepasage repassageType = SingleEliminationRepasage.NoRepasage;
            int racersCount = racers.Count;

            // The value must already be a SingleEliminationRepasage, because the cast does not
            // convert it. Without this parameter there is no repechage.
            if (parms.ContainsKey("PARAMETER_REPASSAGE_TYPE")) {
                repassageType = (SingleEliminationRepasage)parms["PARAMETER_REPASSAGE_TYPE"];
            }

            // A count of 5 to 7 still uses the 8 template; the builder fills the gap with null
            // racers.
            if (racersCount == 4) {
                template = new SingleElimination4Template(repassageType);
                return template.GetSortitionTemplate();
            } else if (racersCount > 4 && racersCount <= 8) {
                template = new SingleElimination8Template(repassageType);
                return template.GetSortitionTemplate();
            } else if (racersCount > 8 && racersCount <= 16) {
                template = new SingleElimination16Template(repassageType);
                return template.GetSortitionTemplate();
            } else if (racersCount > 16 && racersCount <= 32) {
                template = new SingleElimination32Template(repassageType);
                return template.GetSortitionTemplate();
            } else if (racersCount > 32 && racersCount <= 64) {
                template = new SingleElimination64Template(repassageType);
                return template.GetSortitionTemplate();
            }
            throw new BadSortitionConfigurationException("Wrong count of the racers");
        }

        /// <summary>
        /// Metoda tworząca pustą sortition - funkcja dla szablonu, dla 4 zawodników
        /// </summary>
        /// <returns>zwraca template na obiekcie Sortition</returns>
        static SingleEliminationSortition CreatEliminationSortition4Racers() {
            SingleEliminationSortition sortition = new SingleEliminationSortition4();
            CreateSortition(ref sortition);
            return sortition;
        }

        /// <summary>
        /// Metoda tworząca pustą sortition - funkcja dla szablonu, dla 8 zawodników
        /// </summary>
        /// <returns>zwraca template na obiekcie Sortition</returns>
        static SingleEliminationSortition CreatEliminationSortition8Racers() {
            SingleEliminationSortition sortition = new SingleEliminationSortition8();
            CreateSortition(ref sortition);
            return sortition;
        }

        /// <summary>
        /// Metoda tworząca pustą sortition - funkcja dla szablonu, dla 16 zawodników
        /// </summary>
        /// <returns>zwraca template na obiekcie Sortition</returns>
        static SingleEliminationSortition CreatEliminationSortition16Racers() {
            SingleEliminationSortition sortition = new SingleEliminationSortition16();
            CreateSortition(ref sortition);
            return sortition;
        }

        /// <summary>
        /// Metoda tworząca pustą sortition - funkcja dla szablonu, dla 32 zawodników
        /// </summary>
        /// <returns>zwraca template na obiekcie Sortition</returns>
        static SingleEliminationSortition CreatEliminationSortition32Racers() {
            SingleEliminationSortition sortition = new SingleEliminationSortition32();
            CreateSortition(ref sortition);
            return sortition;
        }

        /// <summary>
        /// Metoda tworząca pustą sortition - funkcja dla szablonu, dla 64 zawodników
        /// </summary>
        /// <returns>zwraca template na obiekcie Sortition</returns>
        static SingleEliminationSortition CreatEliminationSortition64Racers() {
            SingleEliminationSortition sortition = new SingleEliminationSortition64();
            CreateSortition(ref sortition);
            return sortition;
        }

        /// <summary>
        /// Metoda tworząca walki poprawkowe dla sortition 8 osobowej
        /// </summary>
        /// <param name="sortition">sortition do poprawienia</param>
        static void CreatCorrectionSortition8Racers(ref SingleEliminationSortition sortition) {
            // The 8-racer repechage has two rounds with two fights each.
            MakeRound(ref sortition, 1, 2);
            Round round = new Round(2);
            SingleEliminationFight fight = new SingleEliminationFight();
            round.Fights.Add(fight);
            fight = new SingleEliminationFight();
            round.Fights.Add(fight);
            sortition.Rounds.Add(round);
        }

        /// <summary>
        /// Metoda tworząca walki poprawkowe dla sortition 16 osobowej
        /// </summary>
        /// <param name="sortition">sortition do poprawienia</param>
        static void CreatCorrectionSortition16Racers(ref SingleEliminationSortition sortition) {
            // The repechage grows by one round for each doubling of the field. It starts with 4
            // fights, then shrinks to 2 fights for the final two rounds.
            MakeRound(ref sortition, 1, 4);
            MakeRound(ref sortition, 2, 2);
            MakeRound(ref sortition, 3, 2);
        }

        /// <summary>
        /// Metoda tworząca walki poprawkowe dla sortition 32 osobowej
        /// </summary>
        /// <param name="sortition">sortition do poprawienia</param>
        static void CreatCorrectionSortition32Racers(ref SingleEliminationSortition sortition) {
            MakeRound(ref sortition, 1, 4);
            MakeRound(ref sortition, 2, 4);
            MakeRound(ref sortition, 3, 2);
            MakeRound(ref sortition, 4, 2);
        }

        /// <summary>
        /// Metoda tworząca walki poprawkowe dla sortition 64 osobowej
        /// </summary>
        /// <param name="sortition">sortition do poprawienia</param>
        static void CreatCorrectionSortition64Racers(ref SingleEliminationSortition sortition) {
            MakeRound(ref sortition, 1, 4);
            MakeRound(ref sortition, 2, 4);
            MakeRound(ref sortition, 3, 4);
            MakeRound(ref sortition, 4, 2);
            MakeRound(ref sortition, 5, 2);

        }

        /// <summary>
        /// Metoda tworzaca pustą sortition z w pełni przygotowanymi zawodami
        /// </summary>
        /// <param name="sortition">sortition do uzupełnienia</param>
        static void CreateSortition(ref SingleEliminationSortition sortition) {
            // The enum value is taken as the bracket size. The number of rounds is log2 of it, for
            // example 64 gives 6 rounds with 32, 16, 8, 4, 2 and 1 fights.
            int size = (int)sortition.SingleEliminationType;
            // Convert.ToInt32 rounds the floating-point log, so a result such as 5.9999 still
            // becomes 6.
            int totalRounds = Convert.ToInt32(Math.Log(size) / Math.Log(2));
            int fightsCount = size / 2;
            // Each round has half the fights of the one before, ending with a single final.
            for (int roundSequence = 0; roundSequence < totalRounds; roundSequence++) {
                MakeRound(ref sortition, roundSequence + 1, fightsCount);
                fightsCount = fightsCount / 2;
            }
        }

        /// <summary>
        /// Metoda dodająca rundę do sortition
        /// </summary>
        /// <param name="sortition">sortition do uzupełnienia</param>
        /// <param name="sequence">nA którym numerze kolejnym jest ta runda</param>
        /// <param name="fights">Ile jest par walczących na tej rundzie</param>
        static void MakeRound(ref SingleEliminationSortition sortition, int sequence, int fights) {
            // Round numbers start at 1; the correction code reads them back as Rounds[number - 1].
            Round round = new Round(sequence);
            sortition.Rounds.Add(round);
            for (int fightSequence = 0; fightSequence < fights; fightSequence++) {
                SingleEliminationFight fight = new SingleEliminationFight();
                round.Fights.Add(fight);
            }
        }

        /// <summary>
        /// Metoda zwracająca sortition na podstawie jego kodu. Metoda wykorzystuje wzorzec template
        /// </summary>
        /// <param name="type">typ sortition</param>
        /// <param name="jsonDto">obiekt json zawierający parametry potrzebne do odtworzenia pełnego obiektu sortition</param>
        /// <returns>zwraca obiekt sortition</returns>
        internal static ISortition GetSortition(string type, SingleEliminationJsonDto jsonDto) {
            // The codes must match SortitionTypeCode exactly, including the leading zero in SIN04
            // and SIN08.
            ISortition sortition = null;

            if (type.Equals("SIN04")) {
                var template = new SingleElimination4Template(jsonDto);
                sortition = template.GetSortitionTemplate();
            } else if (type.Equals("SIN08")) {
                var template = new SingleElimination8Template(jsonDto);
                sortition = template.GetSortitionTemplate();
            } else if (type.Equals("SIN16")) {
                var template = new SingleElimination16Template(jsonDto);
                sortition = template.GetSortitionTemplate();
            } else if (type.Equals("SIN32")) {
                var template = new SingleElimination32Template(jsonDto);
                sortition = template.GetSortitionTemplate();
            } else if (type.Equals("SIN64")) {
                var template = new SingleElimination64Template(jsonDto);
                sortition = template.GetSortitionTemplate();
            } else {
                throw new InvalidOperationException("Unknow single elimination sortition code.");
            }
            return sortition;
        }
    }
}
