namespace Provider
{
    /// <summary>
    /// Kind of an AccessSite (its TypeId); User marks the placeholder of a user with no site.
    /// </summary>
    public enum SiteType
    {
        User
    }
}
