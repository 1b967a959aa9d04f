/// <summary>
/// Supplies the preferred language code, which is always the fixed value en.
/// </summary>
public class LocalizationPlugin
{
    public static string PreferredLanguage()
    {
        return "en";
    }
}
