/*
 * Builds draws of racers in three ways: it picks the configured draw kinds that fit a racer count,
 * creates and fills a draw of a requested kind, and recreates empty draws from a type code. To
 * create a draw, it first merges the call's parameters into the factory's own dictionary. It then
 * constructs the draw and runs a builder for that kind over it in a fixed order. The merged
 * dictionary is kept between calls, so later creations and GetCombinedSortitionsConfigurations see
 * values written by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Implementation.Match;
using ZaldaRel.Sortition.Implementation.RoundRobin;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Interfaces;
using ZaldaRel.Sortition.Model;
using Sortition.Dto;
using Sortition.Implementation.Combined;
using Sortition.Implementation.Match;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;


namespace Sortition.Implementation
{
public class SortitionFactory : ISortitionFactory 
{
        private const int MAX_RACERS_ROUND_ROBIN = 6;
        private const int MAX_RACERS_SINGLE_ELIMINATION = 64;
        private IList<SortitionConfiguration> sortitionConfigurations;
        /// <summary>
        /// The constructor replaces this with the caller's dictionary, which CreateSortitionByType
        /// then writes into.
        /// </summary>
        private IDictionary<string, object> parameters = new Dictionary<string, object>();


        public SortitionFactory(IList<SortitionConfiguration> sortitionConfigurations, IDictionary<string, object>parameters)
        {
            this.sortitionConfigurations = sortitionConfigurations;
            this.parameters = parameters;
        }


        public IList<SortitionConfiguration> GetPossibleSortitions(IList<UserDto> racers)
        {
            // Only a null or empty list throws; a single racer goes on to the filtering below.
            if (racers == null || racers.Count == 0)
            {
                throw new ArgumentException("Al least 2 racers are necessary");
            }

            // Both bounds are inclusive: 5 racers match a configuration with MinRacers 3 and
            // MaxRacers 6, or with 5 and 5. If no range fits, every RoundRobin configuration is
            // offered instead, whatever its bounds.
            var configurations = sortitionConfigurations.Where(
                sc => sc.MinRacers <= racers.Count && sc.MaxRacers >= racers.Count);
            List<SortitionConfiguration> list = configurations.ToList();

            if(list.Count == 0)
            {
                list = sortitionConfigurations.Where(sc => sc.SortitionType == SortitionType.RoundRobin).ToList();
            }
            return list;

        }

        public ISortition CreateSortitionByType(IList<UserDto> racers, SortitionType sortitionType, IDictionary<string, object> parms)
        {
            ISortition sortition = null;

            // Call parameters overwrite factory parameters of the same name and the rest are
            // added, so the factory dictionary accumulates values across calls.
            foreach (var arg in parms)
            {
                if (parameters.ContainsKey(arg.Key))
                    parameters[arg.Key] = arg.Value;

                else
                    parameters.Add(arg.Key, arg.Value);
            }


            // A round robin request with fewer than 3 racers is built as a Match instead.
            if (sortitionType == SortitionType.RoundRobin && racers.Count < 3) sortitionType = SortitionType.Match;

            if (sortitionType == SortitionType.RoundRobin)
            {
                sortition = CreateRoundRobinSortition(racers, parms);
            }
            else if (sortitionType == SortitionType.SingleElimination)
            {
                sortition = CreateSingleEliminationSortition(racers, parms);
            }
            else if (sortitionType == SortitionType.Match)
            {
                sortition = CreateMatchSortition(racers, parms);
            }
            else if (sortitionType == SortitionType.Combined)
            {
                sortition = CreateCombinedSortition(racers, parms);
            }
            else if (sortitionType == SortitionType.CombinedRoundRobin)
            {
                sortition = CreateCombinedRoundRobinSortition(racers, parms);
            }
            else if (sortitionType == SortitionType.SingleEliminationCorrection)
            {
            }
            else
            {
                throw new ArgumentException(string.Format("Wrong parameter sortitionType: {0}", sortitionType));
            }

            // SingleEliminationCorrection matches an empty branch, so it returns null rather than
            // throwing.
            return sortition;
        }

        /// <summary>
        /// Every single-elimination kind, including both correction variants, gets a
        /// SingleEliminationFight; all other kinds get a plain Fight.
        /// </summary>
        public static Fight GetSortitionFight(SortitionType sortitionType)
        {
            Fight fightAlias = null;
            switch(sortitionType)
            {
                case SortitionType.SingleElimination:
                case SortitionType.CombinedSingleElimination:
                case SortitionType.SingleEliminationCorrection:
                case SortitionType.SingleEliminationCorrectionRepassage:
                    fightAlias = new SingleEliminationFight();
                    break;

                default:
                    fightAlias = new Fight();
                    break;
            }
            return fightAlias;
        }

        /// <summary>
        /// Recreates a draw from its stored type code after trimming surrounding spaces, so "ROUND
        /// " is accepted. Only the SIN codes use the JSON content; the other kinds come back empty
        /// from their parameterless constructors. An unknown code throws InvalidOperationException.
        /// </summary>
        public static ISortition GetSortition(string type, SingleEliminationJsonDto jsonContent)
        {
            ISortition sortition = null;
            type = type.Trim();
            switch (type)
            {
                case "SIN04":
                case "SIN08":
                case "SIN16":
                case "SIN32":
                case "SIN64":
                    sortition = SingleEliminationSortitionFactory.GetSortition(type, jsonContent);
                    break;

                case "ROUND":
                    sortition = new RoundRobinSortition();
                    break;

                case "MATCH":
                    sortition = new MatchSortition();
                    break;

                case "COMBN":
                    sortition = new CombinedSortition();
                    break;

                case "COMRR":
                    sortition = new CombinedRoundRobinSortition();
                    break;

                default:
                    throw new InvalidOperationException("Unknow type of sortition: "+type);
            }

            return sortition;
        }

        internal ISortition CreateMatchSortition(IList<UserDto> racers, IDictionary<string, object> parms)
        {
            // The draw keeps the call's own parms, while the builder gets the merged factory
            // parameters; racers are shuffled before MakeSortition.
            MatchSortition sortition = new MatchSortition(racers, parms );
            MatchSortitionBuilder builder = new MatchSortitionBuilder(sortition);
            builder.Racers = racers;
            builder.Parameters = parameters;
            builder.ShuffleRacers();
            builder.MakeSortition();
            return sortition;
        }
 
        internal ISortition CreateRoundRobinSortition(IList<UserDto> racers, IDictionary<string, object> parms)
        {
            RoundRobinSortition sortition = new RoundRobinSortition(racers, parms ) ;
            RoundRobinSortitionBuilder builder = new RoundRobinSortitionBuilder(sortition );
            builder.Racers = racers;
            builder.Parameters = parameters;
            builder.ShuffleRacers();
            builder.MakeSortition();
            return sortition;
        }


        internal ISortition CreateSingleEliminationSortition(IList<UserDto> racers, IDictionary<string, object> parms)
        {
            // Single elimination draws come from their own factory, which is given the racers and
            // parms. The builder then shuffles, fills users and finishes incomplete fights, in
            // that order.
            SingleEliminationSortition sortition = SingleEliminationSortitionFactory.GetSortition(racers, parms);
            
            SingleEliminationSortitionBuilder builder = new SingleEliminationSortitionBuilder(sortition );
            builder.Racers = racers;
            builder.Parameters = parameters;
            builder.ShuffleRacers();            
            builder.FillUsers();
            builder.FinishUncompleteFights();            
            return sortition;
        }

        private ISortition CreateCombinedSortition(IList<UserDto> racers, IDictionary<string, object> parms)
        {
            var sortition = new CombinedSortition();
            // Unlike the other builders, the combined builder also receives this factory.
            var builder = new CombinedSortitionBuilder(sortition, this);
            builder.Racers = racers;
            builder.Parameters = parameters;
            builder.ShuffleRacers();
            builder.MakeSortition();
            return sortition;
        }

        internal CombinedRoundRobinSortition CreateCombinedRoundRobinSortition(IList<UserDto> racers, IDictionary<string, object> parms)
        {
            var sortition = new CombinedRoundRobinSortition(racers, parms);
            // No ShuffleRacers call precedes MakeSortition here, and the round-robin builder is
            // used for the combined round-robin draw.
            var builder = new RoundRobinSortitionBuilder(sortition) {Racers = racers, Parameters = parameters};
            builder.MakeSortition();
            return sortition;
        }
        
        
        public List<SortitionConfiguration> GetCombinedSortitionsConfigurations(int racersCount, SortitionConfiguration configuration)
        {
            // Reads the CombinedSortitionSystem entry of the merged parameters. A missing key
            // throws KeyNotFoundException, and a value of another type makes the cast null, so
            // Where throws.
            var sortitions = parameters["CombinedSortitionSystem"] as List<CombinedSortitionSystem>;
            var systems = sortitions.Where(
                ss => ss.Racers == racersCount).ToArray();
            if (systems == null) return new List<SortitionConfiguration>(0);

            
            int listSize = systems.Length;
            var toReturn = new List<SortitionConfiguration>(listSize);
            // Produces one clone of the given configuration per system whose Racers equals
            // racersCount, with the system Id as ExternalId. A configuration named Combined and a
            // system encoded E give "Combined (E)". When no system matches, the list is empty.
            for(int i=0; i<= listSize-1;i++)
            {
                var current = configuration.Clone();
                current.ExternalId = systems[i].Id;
                current.Name = string.Format("{0} ({1})", current.Name, systems[i].SortitionSystemEncoded);
                toReturn.Add(current);
            }
            return toReturn;

        }
    }
}
