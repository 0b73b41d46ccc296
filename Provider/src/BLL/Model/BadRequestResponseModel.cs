/*
 * Plain data holder with a single settable Message string.
 */
namespace Provider.BLL.Model
{
    public class BadRequestResponseModel
    {
        public string Message { get; set; }
    }
}
