using SimpleJSON;

/// <summary>
/// Checks the "precheck" object of an activity config. Every key must hold: "min_version_code"
/// and "max_version_code" bound AppUtils.VERSION_CODE, "in_valid_time": true needs
/// Activity.isInValidTime. An empty or missing object passes; an unknown key fails.
/// </summary>
public class Prechecker
{

    public static bool RunCheck(JSONClass precheck)
    {
        if (precheck == null) {
            return true;
        }
        foreach (var item in precheck) {
            switch (item.Key) {
                case "min_version_code":
                    if (AppUtils.VERSION_CODE < item.Value.AsInt) {
                        return false;
                    }
                    break;
                case "max_version_code":
                    if (AppUtils.VERSION_CODE > item.Value.AsInt) {
                        return false;
                    }
                    break;
                case "in_valid_time":
                    if (item.Value.AsBool && !Activity.isInValidTime) {
                        return false;
                    }
                    break;
                default:
                    return false;
            }
        }
        return true;
    }
}
