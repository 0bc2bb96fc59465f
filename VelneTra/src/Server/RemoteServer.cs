/*
 * Fetches events, age categories, users and single events from a REST server and exposes them
 * through the facade interface. Each public method asks the shared RestHandler for a TransferUnit
 * by command path. getData then unwraps it, turning the unit's carried error or any other failure
 * there into a RemoteServerException. RemoteServer and RestHandler are both created lazily as
 * process-wide singletons.
 */
namespace VelneTra.Server
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using EvidenceTranserObjects;
    using VelneTra.Exceptions;
    using VelneTra.Models;

    partial class RemoteServer : IEvidenceBaseDataFacade
    {
        /// <summary>
        /// Volatile so that the double-checked lock in GetInstance lets other threads see a fully
        /// built instance.
        /// </summary>
        private static volatile RemoteServer instance = null;
        private static object syncRoot = new Object();
        private readonly RestHandler restHandler = null;

        private RemoteServer()
        {
			// The base address comes from the RemoteServerHost app setting, but RestHandler keeps
			// only the address passed to its first GetInstance call.
			string baseAddress = System.Configuration.ConfigurationManager.AppSettings["RemoteServerHost"];
			restHandler = RestHandler.GetInstance(baseAddress);
        }

		public static RemoteServer GetInstance()
		{
            if (instance == null)
            {
                lock (syncRoot)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance while this one waited.
                    if (instance == null)
                    {
                        instance = new RemoteServer();
                    }
                }
            }
			
			return instance;
		}

		#region IEvidenceBaseDataFacade Members

		public ObservableCollection<EventDto> GetEvents()
		{
            var events = this.getData<EventDto[]>(restHandler.GetData<EventDto[]>("Events"));
            return new ObservableCollection<EventDto>(events.ToList());
		}

		public ObservableCollection<AgeCategoryDto> GetAgeCategories()
		{
            var ageCategories = this.getData<AgeCategoryDto[]>(restHandler.GetData<AgeCategoryDto[]>("AgeCategories"));
            return new ObservableCollection<AgeCategoryDto>(ageCategories.ToList());
		}

		public UserDto GetUser(int userId)
		{
            var user = this.getData<UserDto>(restHandler.GetData<UserDto>(string.Format("User/UserId={0}", userId)));
			// The requested id is copied onto the returned user, replacing whatever Id the server
			// sent.
			user.Id = userId;
			return user;
		}

		public EventDto GetEvent(int eventId)
		{
            var eventDto = this.getData<EventDto>(restHandler.GetData<EventDto>(string.Format("Event/EventId={0}", eventId)));
            return eventDto;
		}

        /// <summary>
        /// Arguments are evaluated before the try, so exceptions raised inside RestHandler.GetData,
        /// such as deserialization errors, reach the caller unwrapped. Only the unit's own
        /// exception and failures in this method are converted.
        /// </summary>
        private T getData<T>(TransferUnit<T> unit)
        {
            try
            {
                if (unit.HasError())
                {
                    throw unit.Exception;
                }

                var eventDto = unit.Data;
                return eventDto;
            }
            catch (RemoteServerException e)
            {
                // This is already the facade's exception type, so it is passed on rather than
                // wrapped a second time.
                throw e;
            }
            catch (Exception e)
            {
                throw new RemoteServerException("Cannot access remote server!", e);
            }
        }

		#endregion

		internal bool TestConnection()
		{
            string response;
            try
            {
                response = this.getData<string>(restHandler.GetData<string>("TestConnection"));
            }
            catch (RemoteServerException)
            {
                // A server that cannot be reached is not running.
                return false;
            }
            // Any other reply, including null, counts as not running.
            return response == "Running";
		}
    }
}
