/// <summary>
/// Holds a friend's name, online flag and room, and formats their status.
/// </summary>
public class FriendInfo
{
    public string Name { get; protected internal set; }
    public bool IsOnline { get; protected internal set; }
    public string Room { get; protected internal set; }

    public bool IsInRoom
    {
        // A room counts only while online, so an offline friend with a room name is not in one.
        get { return this.IsOnline && !string.IsNullOrEmpty(this.Room); }
    }

    public override string ToString()
    {
        return string.Format("{0}\t is: {1}", this.Name, (!this.IsOnline) ? "offline" : (this.IsInRoom ? "playing" : "on master"));
    }
}
