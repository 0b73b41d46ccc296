namespace Provider
{
    /// <summary>
    /// Generic result callback; caller identifies which component produced the result.
    /// </summary>
    public interface IActionResult
    {
        void OnActionResult<T>(object caller, T result);
    }
}
