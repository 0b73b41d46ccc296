namespace Provider
{
    /// <summary>
    /// Callback used by pages and helpers to hand a result of any type back to the caller.
    /// </summary>
    public interface IActionResult
    {
        void OnActionResult<T>(object caller, T result);
    }
}
