/// <summary>
/// Three server kinds a client can be connected to: master, game and name servers.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
