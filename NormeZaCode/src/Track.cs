namespace NormeZa.Code
{
    /// <summary>
    /// A track in Player.Tracks.
    /// </summary>
    public class Track
    {
    }
}
