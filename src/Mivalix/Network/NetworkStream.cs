namespace Mivalix.Network
{
    /// <summary>
    /// Lets subclasses read and write sync data through a Mivalix type.
    /// </summary>
    public sealed class NetworkStream : PhotonStream
    {
        public NetworkStream(bool write, object[] incomingData) : base(write, incomingData) { }
    }
}
