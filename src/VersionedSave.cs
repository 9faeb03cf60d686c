/// <summary>
/// Pairs a save payload string with an integer version number.
/// </summary>
public class VersionedSave
{
    public int version;
    public string data;
}
