/*
 * Derives from Photon's PunRPC so RPC methods can be marked [NetworkRPC].
 */
namespace Mivalix.Network
{
    public class NetworkRPC : PunRPC
    {
    }
}
