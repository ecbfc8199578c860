using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using static Core.BL.Managers.AuthorizationManager;

namespace Core.DAL
{
	/// <summary>
	/// The entry points for the account details and the registration form: the source call, then
	/// the parser of the reply.
	/// </summary>
	public partial class AuthorizationManager
	{
		public static async Task<GetAccountDetailsCompletedEventArgs> GetAccountDetailsTaskAsync(CancellationToken token, string sOldToken, string LangIso3)
		{
			ApiCallCompletedEventArgs apiRes = await _me._as.GetAccountDetailsTask(token, sOldToken, LangIso3);
			return _me.ParseGetAccountDetailsCompleted(apiRes);
		}

		/// <summary>
		/// The registration form is a common form, read by the payment systems' form parser.
		/// </summary>
		public static async Task<Core.BL.Managers.PaymentSystemsManager.CommonGetFormCompletedEventArgs> GetRegistrationFormTaskAsync(long? uid, CancellationToken token)
		{
			ApiCallCompletedEventArgs apiRes = await _me._as.GetRegistrationFormTask(uid, token);
			return PaymentSystemsManager.ParseCommonFormCompleted(apiRes);
		}
	}
}
