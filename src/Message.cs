/*
 * Parses a host message from JSON into four fields, and names the theme store update codes
 * together with their reply codes.
 */
using SimpleJSON;

/// <summary>
/// A message from the host: {"what":..,"arg1":..,"arg2":..,"extra":".."}. A reply's code is the
/// request's code plus 100.
/// </summary>
public class Message
{
    public const int HOME_UPDATE_THEME_STORE = 4201;
    public const int HOME_UPDATE_THEME_STORE_BACKDROP = 4202;
    public const int HOME_UPDATE_THEME_STORE_CARD_BACK = 4203;
    public const int HOME_UPDATE_THEME_STORE_CARD_FACE = 4204;

    /// <summary>
    /// Example: 4201 + 100 gives 4301.
    /// </summary>
    public const int HOME_UPDATE_THEME_STORE_RESPONSE = HOME_UPDATE_THEME_STORE + 100;
    public const int HOME_UPDATE_THEME_STORE_BACKDROP_RESPONSE = HOME_UPDATE_THEME_STORE_BACKDROP + 100;
    public const int HOME_UPDATE_THEME_STORE_CARD_BACK_RESPONSE = HOME_UPDATE_THEME_STORE_CARD_BACK + 100;
    public const int HOME_UPDATE_THEME_STORE_CARD_FACE_RESPONSE = HOME_UPDATE_THEME_STORE_CARD_FACE + 100;

    public int what;
    public int arg1;
    public int arg2;
    public string extra;

    public static Message Obtain(string json)
    {
        JSONNode root = JSON.Parse(json);
        Message message = new Message();
        message.what = root["what"].AsInt;
        message.arg1 = root["arg1"].AsInt;
        message.arg2 = root["arg2"].AsInt;
        // extra takes the node's string value through SimpleJSON's implicit conversion.
        message.extra = root["extra"];
        return message;
    }
}
