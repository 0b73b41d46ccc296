namespace Provider
{
    /// <summary>
    /// Callback used by pages and helpers to hand a result of any type back to the caller.
    /// Generic result callback; caller identifies which component produced the result.
    /// </summary>
    public interface IActionResult
    {
        void OnActionResult<T>(object caller, T result);
    }
}
