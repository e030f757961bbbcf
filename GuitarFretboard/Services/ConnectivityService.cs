/*
 * Reports true only for full internet access, not local or constrained access.
 */
using Microsoft.Maui.Networking;

namespace GuitarFretboard.Services
{
    class ConnectivityService : IConnectivityService
    {
        public bool HasInternetConnection => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}
