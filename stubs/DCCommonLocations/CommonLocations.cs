// Stand-in for the DCCommonLocations COM server (CLSID C63B1F26-08CD-4DC8-8635-6C90183A5553),
// which can't be had here. It tells the machine's name and the name of the terminal the session
// runs on: Windows puts the client's name of a terminal-server session in CLIENTNAME, and a
// console session has none, so there the terminal is the machine itself.
using System;

namespace DCCommonLocations
{
    public class CommonLocations
    {
        public string server_name()
        {
            return Environment.MachineName;
        }

        public string terminal_name()
        {
            var clientName = Environment.GetEnvironmentVariable("CLIENTNAME");
            return string.IsNullOrEmpty(clientName) ? server_name() : clientName;
        }
    }
}
