/*
 * Fetches scores and live scores and overrides the base availability checks to decide how
 * overlapping requests of each kind are handled. A new Scores request cancels the previous one and
 * gets a fresh token linked to the caller's. A LiveScores request is refused once LockAvailable
 * has cleared IsAvailable. Request kinds outside the private enum are always allowed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
    public class ScoresSource : BaseSource
    {
        /// <summary>
        /// Holds one cancellation source per request kind, keyed by the enum's integer value; only
        /// the Scores entry is ever cancelled and replaced.
        /// </summary>
        private Dictionary<int, CancellationTokenSource> _CancelationTokenSources = new Dictionary<int, CancellationTokenSource>()
        {
            { (int)RequestType.Scores, new CancellationTokenSource() },
            { (int)RequestType.LiveScores, new CancellationTokenSource() }
        };
        private enum RequestType
        {
            Scores = 1,
            LiveScores = 2,
        }
        public override bool CheckIsAvailable(int iRequsetType, CancellationToken ExternalToken, out CancellationToken InternalToken)
        {
            base.CheckIsAvailable(iRequsetType, ExternalToken, out InternalToken);
            // Undefined request types keep whatever token the base call produced and are allowed.
            if (System.Enum.IsDefined(typeof(RequestType), iRequsetType) == false)
            {
                return true;
            }
            RequestType RType = (RequestType)iRequsetType;
            if (RType == RequestType.Scores)
            {
                if (this._CancelationTokenSources.ContainsKey(iRequsetType))
                {
                    if (this._CancelationTokenSources[iRequsetType].Token.CanBeCanceled)
                    {
                        // Cancelling the old source stops an in-flight Scores request before its
                        // replacement starts.
                        this._CancelationTokenSources[iRequsetType].Cancel();
                    }
                    // The new token is cancelled when either the caller's token is cancelled or a
                    // later Scores request cancels this source.
                    this._CancelationTokenSources[iRequsetType] = CancellationTokenSource.CreateLinkedTokenSource(ExternalToken, new CancellationTokenSource().Token);
                    InternalToken = this._CancelationTokenSources[iRequsetType].Token;
                }
                return true;
            }
            if (RType == RequestType.LiveScores)
            {
                // LiveScores defers to the shared IsAvailable flag, which LockAvailable below
                // clears for this request kind.
                return IsAvailable;
            }
            return false;
        }
        public override void LockAvailable(int RequsetType)
        {
            base.LockAvailable(RequsetType);
            if (RequsetType == (int)RequestType.LiveScores)
            {
                IsAvailable = false;
            }
        }

        public Task<ApiCallCompletedEventArgs> GetScoresTask(CancellationToken token, DateTime dtDate, long md, String LangIso3)
        {
            string url = API_HOST + API_METHOD_GET_SCORES + "?date={0}";
            // The date is sent as a four-digit year, month and day separated by dashes; the time
            // part is dropped.
            url = String.Format(url, dtDate.ToString(@"yyyy-MM-dd"));

            url += GetModifyDateParam(md);
            url += GetLangUrlParam(LangIso3);
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetLiveScoresTask(CancellationToken token, long md, String LangIso3)
        {
            string url = API_HOST + API_METHOD_GET_LIVESCORES + "?";
            url += GetModifyDateParam(md);
            url += GetLangUrlParam(LangIso3);
            // Live scores pass ApiRequestType.PingTimeout to the base helper, unlike the plain
            // scores request.
            return GetApiRequestTask(url, token, null, null, ApiRequestType.PingTimeout);
        }
    }
}
