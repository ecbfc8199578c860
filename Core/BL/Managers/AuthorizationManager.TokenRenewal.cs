using System;
using Core.DL;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;

namespace Core.BL.Managers
{
	public static partial class AuthorizationManager
	{
		/// <summary>
		/// Asynchronous task of obtaining page of additional menu.
		/// </summary>
		/// <param name="taskCancellationToken">Token for task cancellation.</param>
		/// <param name="path">Path to page.</param>
		/// <param name="translateId">Id of translate for page header.</param>
		public static async Task<GetAdditionalMenuPageCompletedEventArgs> GetAdditionalMenuPageTaskAsync(
			CancellationToken taskCancellationToken, string path, string translateId)
		{
			// Call DAL.
			return await DAL.AuthorizationManager.GetAdditionaMenuPageTaskAsync(taskCancellationToken, path, translateId);
		}

		/// <summary>
		/// Asynchronous task of refreshing of authorization token.
		/// </summary>
		/// <param name="taskCancellationToken">Token for task cancellation.</param>
		public static async Task<RenewTokenCompletedEventArgs> RenewTokenTaskAsync(CancellationToken taskCancellationToken)
		{
			// With no token value there is nothing to renew, so the call ends here with a BL error
			// and a null reply.
			if (string.IsNullOrEmpty(authToken.Value))
			{
				return new RenewTokenCompletedEventArgs(null, new CallError(
					type: CallError.ErrorTypes.BL, code: (long)BLErrorTypes.NoEventsForRenewToken));
			}
			// A token whose expiration is already in the past is never renewed; the error is
			// returned without any server call.
			if (authToken.Expiration < DateTime.Now)
			{
				return new RenewTokenCompletedEventArgs(null, new CallError(
					type: CallError.ErrorTypes.BL, code: (long)BLErrorTypes.TokenIsAlive));
			}
			RenewTokenCompletedEventArgs result = await DAL.AuthorizationManager
				.RenewTokenTaskAsync(taskCancellationToken, authToken.Value);
			if (result.Error == null)
			{
				// Read before authToken is replaced, so the callback below fires only when the
				// renewal turns a not-authorized state into an authorized one, not on every
				// renewal.
				bool isAuthorized = authToken.IsAuthorized;

				authToken = result.Reply;

				if (!isAuthorized)
				{
					AuthorizationChanged(true);
				}
			}
			return result;
		}

		/// <summary>
		/// Asynchronous task of refreshing of authorization token.
		/// </summary>
		/// <param name="taskCancellationToken">Token for task cancellation.</param>
		/// <param name="token">Value of token to renew.</param>
		public static async Task<RenewTokenCompletedEventArgs> RenewTokenTaskAsync(
			CancellationToken taskCancellationToken, string token)
		{
			// Unlike the parameterless overload, this one checks neither emptiness nor expiration
			// of the given token.
			var value = await DAL.AuthorizationManager.RenewTokenTaskAsync(taskCancellationToken, token);

			if (value.Error == null)
			{
				// Same transition check as the overload above: AuthorizationChanged(true) is raised
				// only when the state was not authorized before this reply.
				bool isAuthorized = authToken.IsAuthorized;

				authToken = value.Reply;

				if (!isAuthorized)
				{
					AuthorizationChanged(true);
				}

				return value;
			}

			return value;
		}

		/// <summary>
		/// Asynchronous task of registration form getting.
		/// </summary>
		/// <param name="availableExportFileSize">Maximum allowable exported file size.</param>
		/// <param name="taskCancellationToken">Task cancellation token.</param>
		public static async Task<PaymentSystemsManager.CommonGetFormCompletedEventArgs> GetRegistrationFormTaskAsync(
			long? availableExportFileSize, CancellationToken taskCancellationToken)
		{
			return await DAL.AuthorizationManager.GetRegistrationFormTaskAsync(availableExportFileSize, taskCancellationToken);
		}

		/// <summary>
		/// Asynchronous task of obtaining account documents details.
		/// </summary>
		/// <param name="taskCancellationToken">Token for task cancellation.</param>
		/// <param name="path">Path from which get details.</param>
		public static async Task<GetAccountDocsDetailsCompletedEventArgs> GetAccountDocsDetailsTaskAsync(
			CancellationToken taskCancellationToken, string path)
		{
			// Without authorization the server is not called, and a BL error carrying
			// UserIsNotAuthorized is returned instead.
			if (!IsAuthorized)
			{
				return new GetAccountDocsDetailsCompletedEventArgs(null, new CallError(
					type: CallError.ErrorTypes.BL, code: (long)MessageFormKeys.UserIsNotAuthorized));
			}

			var result = await DAL.AuthorizationManager.GetAccountDocsDetailsTaskAsync(
				taskCancellationToken, AuthorizationToken, path);

			if (result.Error != null)
			{
				// Any server error is passed through CheckAuthorizationError, and the result is
				// still returned to the caller unchanged.
				CheckAuthorizationError(result.Error);
			}

			return result;
		}
	}
}
