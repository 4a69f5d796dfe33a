/*
 * Carries the connection a discovery has just found to the DiscoveredConnection handlers that list
 * it.
 */
using System;

namespace WelriVik.Communications
{
    public class DiscoveredConnectionEventArgs : EventArgs
    {
        public DiscoveredConnectionEventArgs(Connection connectionFound)
        {
            ConnectionFound = connectionFound;
        }

        public Connection ConnectionFound { get; }
    }
}
