// Stand-in for MLAPI: the transport and UNetTransport, which only hold where to connect.
using UnityEngine;

namespace MLAPI.Transports
{
    public abstract class NetworkTransport : MonoBehaviour
    {
    }
}

namespace MLAPI.Transports.UNET
{
    public class UNetTransport : MLAPI.Transports.NetworkTransport
    {
        public string ConnectAddress = "127.0.0.1";
        public int ConnectPort = 7777;
    }
}
