/*
 * Base response handler that sets the shared model's IsLoading flag on begin and clears it on
 * failure or success; authentication failure does nothing by default.
 */
namespace Provider {
	public abstract class BaseResponse<T> : IResponse<T> {
		private BaseModel Model { get; set; }
		public BaseResponse(BaseModel model) {
			Model = model;
		}
		public virtual void OnBegin(object sender, object response) {
			Model.IsLoading = true;
		}

		public virtual void OnFailure(object sender, object response) {
			Model.IsLoading = false;
		}

		public virtual void OnSuccess(object sender, T response) {
			Model.IsLoading = false;
		}

		public virtual void OnAuthenticationFailure() {}
	}
}
