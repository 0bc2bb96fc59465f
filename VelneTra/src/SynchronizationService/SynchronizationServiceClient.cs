/*
 * A WCF client proxy lets the application read reference tables from the synchronization service.
 * Each Get method returns one whole table as an array of transfer objects. The default constructor
 * takes the endpoint from the SynchronizationServiceAddress app setting and raises the receive
 * limit to int.MaxValue, so a full table sent in one reply is not rejected by the smaller default
 * limit. Calls go through the channel that ClientBase opens and block until the reply arrives.
 */
namespace VelneTra.SynchronizationService {
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SynchronizationServiceClient : System.ServiceModel.ClientBase<VelneTra.SynchronizationService.ISynchronizationService>, VelneTra.SynchronizationService.ISynchronizationService {

        /// <summary>
        /// Uses the address in app setting SynchronizationServiceAddress.
        /// </summary>
        public SynchronizationServiceClient() : 
                base(new System.ServiceModel.BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue },
                     new System.ServiceModel.EndpointAddress(System.Configuration.ConfigurationManager.AppSettings["SynchronizationServiceAddress"])) {
        }

        /// <summary>
        /// Binding and address are passed on as given, and no receive limit is raised here, so the
        /// caller's binding decides how large a table reply may be.
        /// </summary>
        public SynchronizationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// The table methods differ only in the operation called and the element type. None takes a
        /// filter, so each call transfers the whole table the service returns.
        /// </summary>
        public EvidenceTranserObjects.UserDto[] GetTableUser() {
            return base.Channel.GetTableUser();
        }
        
        public EvidenceTranserObjects.EventDto[] GetTableCalendar() {
            return base.Channel.GetTableCalendar();
        }

        public EvidenceTranserObjects.AgeCategoryDto[] GetTableCategory() {
            return base.Channel.GetTableCategory();
        }
        
        public EvidenceTranserObjects.CalendarCategoryDto[] GetTableCalendarCategory() {
            return base.Channel.GetTableCalendarCategory();
        }
        
        public EvidenceTranserObjects.WeightCategoryDto[] GetTableWeightCategory() {
            return base.Channel.GetTableWeightCategory();
        }
        
        public EvidenceTranserObjects.AgeCategoryWeightCategoryDto[] GetTableCategoryWeightCategory() {
            return base.Channel.GetTableCategoryWeightCategory();
        }
        
        public EvidenceTranserObjects.ClubDto[] GetTableClub() {
            return base.Channel.GetTableClub();
        }
        
        public EvidenceTranserObjects.LocationDto[] GetTableLocation() {
            return base.Channel.GetTableLocation();
        }
    }
}
