/*
 * Callback contract for a request: a begin hook, success carrying a typed T, failure, and
 * authentication failure.
 */
namespace Provider
{
    public interface IResponse<T>
    {
        void OnBegin(object sender, object response);
        void OnSuccess(object sender, T response);
        void OnFailure(object sender, object response);
        void OnAuthenticationFailure();
    }
}
