// One Twitch chat message as TwitchIRC reads it: the text and the sender's tags.
public class Chatter
{
    public string message;
    /// <summary>
    /// Built up front so tags.displayName can be set straight away.
    /// </summary>
    public ChatterTags tags = new ChatterTags();

    public class ChatterTags
    {
        public string displayName;
    }
}
