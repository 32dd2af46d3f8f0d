/// <summary>
/// The commands of the Photon stand-in's remote side, which stands in for the other players'
/// devices.
/// </summary>
public static class OnlineCommands
{
    public static bool Execute(string command, string[] args, string line)
    {
        return false;
    }
}
