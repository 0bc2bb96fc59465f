/*
 * Downloads a command's JSON from the remote server and deserializes it into a TransferUnit of the
 * requested type. The single instance is built on the first request, so the base address given to
 * that call is used for every later request.
 */
namespace VelneTra.Server
{
    using System;
    using EvidenceTranserObjects;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization.Json;

    class RestHandler
    {
        readonly string baseAddress;

        private static volatile RestHandler instance = null;
        private static object syncRoot = new Object();

        private RestHandler(string baseAddress)
        {
            this.baseAddress = baseAddress;
        }

        public static RestHandler GetInstance(String baseAddress)
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new RestHandler(baseAddress);
                    }
                }
            }

            return instance;
        }

        public TransferUnit<T> GetData<T>(string command)
        {
            WebClient userService = new WebClient();
            byte[] data;
            try
            {
                // The command is appended with no separator, so the base address must end where
                // command paths begin, for example a base ending in a slash followed by Events.
                data = userService.DownloadData(baseAddress + command);
            }
            catch (WebException ex)
            {
                // An unreachable or failing server comes back as the unit's error.
                return new TransferUnit<T> { Exception = ex };
            }
            var stream = new MemoryStream(data);
            // The whole body must deserialize as a TransferUnit of T. A body that does not match
            // throws here instead of coming back as an error unit.
            var formatter = new DataContractJsonSerializer(typeof(TransferUnit<T>));
            var obj = (TransferUnit<T>)formatter.ReadObject(stream);
            return obj;
        }
    }
}
