/// <summary>
/// One cosmetics pack. Two beans are equal when their ids are (List.Contains relies on it).
/// The URLs are empty, not null, for packs that no catalog described (built-in or downloaded).
/// </summary>
public class ThemeBean
{
    public const int BUNDLE_TYPE_APK = 0;
    public const int BUNDLE_TYPE_NET = 1;

    public int id;
    public ThemeConfigType type;
    public int bundleType;
    public string downUrl = string.Empty;
    public string thumbUrl = string.Empty;
    public int price;
    public int winCount;
    public int weight;
    public int tab;

    public override bool Equals(object obj)
    {
        ThemeBean other = obj as ThemeBean;
        return other != null && other.id == id;
    }

    public override int GetHashCode()
    {
        return id;
    }
}
