/*
 * Upgrade need from -1 to 1; the default value 0 is UpgradeOptional.
 */
namespace Provider
{
    public enum VersionAction
    {
        UpgradeNoNeed = -1,
        UpgradeOptional = 0,
        UpgradeRequired = 1
    }
}
