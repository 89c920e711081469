namespace NormeZa.Last.MediaPlayer
{
  /// <summary>
  /// COM result codes returned to the player.
  /// </summary>
  public enum HResults : uint
  {
    E_NOTIMPL = 0x80004001
  }
}
