/// <summary>
/// Pack categories. Their names key the local pack config and the Prefs theme keys.
/// </summary>
public enum ThemeConfigType
{
    Undefined,
    MainTheme,
    Backdrop,
    CardFace,
    CardBack
}
