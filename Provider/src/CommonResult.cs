/*
 * Wraps an operation's outcome: a success flag, an error message and the typed result data.
 */
namespace Provider
{
    public class CommonResult<T>
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public T Data { get; set; }
    }
}
