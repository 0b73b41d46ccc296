/*
 * Three log severities with implicit values 0, 1 and 2.
 */
namespace Provider
{
    public enum AppLogLevel
    {
        Information,
        Warning,
        Error
    }
}
