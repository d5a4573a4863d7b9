/*
 * Looks up a named setting, falling back to the caller's default.
 */
namespace ConfigurationService
{
    public interface iConfigurationService
    {
        T GetValue<T>(string name, T defaultValue);
    }
}
