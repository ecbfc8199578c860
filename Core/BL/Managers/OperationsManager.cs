/*
 * Wraps the data-layer OperationsManager calls for withdrawals, operations, current bets,
 * calculated bets, cancelling a withdraw request and getting a Cupis URL behind an authorization
 * gate. Each public method first checks AuthorizationManager.IsAuthorized. When that is false, it
 * builds a result locally with a null payload and a BL-typed CallError and never reaches the data
 * layer. Otherwise it forwards its arguments plus AuthorizationManager.AuthorizationToken to the
 * matching Core.DAL.OperationsManager method, passes any returned error to
 * AuthorizationManager.CheckAuthorizationError, and returns the data-layer result as is. The
 * nested types carry the results: keyed page dictionaries for lists, and single values for the
 * cancel and URL calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DAL;
using Core.DL;

namespace Core.BL.Managers
{
    /// <summary>
    /// Stateless facade: all state it reads, the authorization flag and token, lives in
    /// AuthorizationManager, so calls can be made in any order.
    /// </summary>
    public static class OperationsManager
    {
        #region Methods

        #region static async Task<GetWithdrawalsCompletedEventArgs> GetWithdrawalsTaskAsync(CancellationToken token, long iPage, long iPerPage, long md, string sLangIso3)

        /// <summary>
        /// Fetches one page of withdrawals; iPage, iPerPage, md and sLangIso3 go to the data layer
        /// untouched, with no range checks here.
        /// </summary>
        public static async Task<GetWithdrawalsCompletedEventArgs> GetWithdrawalsTaskAsync(CancellationToken token,
            long iPage,
            long iPerPage,
            long md,
            string sLangIso3)
        {
            #region Authorization

            // The check happens before any await, so an unauthorized caller gets a result whose
            // task is already completed and no request is made.
            if (!AuthorizationManager.IsAuthorized)
            {
                // Arguments are items null, TimeStamp 0 and the error, so callers must test Error
                // before touching Items.
                return new GetWithdrawalsCompletedEventArgs(null, 0,
                    new CallError(CallError.ErrorTypes.BL));
            }

            #endregion

            // The token is read at call time, so if authorization changes while the request is
            // pending, the request still carries the token read here.
            var tr = await Core.DAL.OperationsManager.GetWithdrawals(token, iPage, iPerPage, md, sLangIso3,
                AuthorizationManager.AuthorizationToken);

            if (tr.Error != null)
            {
                // Any non-null error is reported, not only authorization failures; the outcome of
                // the check does not change what is returned.
                AuthorizationManager.CheckAuthorizationError(tr.Error);
            }

            return tr;
        }

        #endregion

        #region static async Task<GetOperationsCompletedEventArgs> GetOperationsTaskAsync(CancellationToken token, long iPage, long iPerPage, long md, string sLangIso3)

        /// <summary>
        /// Same gate-forward-report sequence as the withdrawals call, for the operations list.
        /// </summary>
        public static async Task<GetOperationsCompletedEventArgs> GetOperationsTaskAsync(CancellationToken token,
            long iPage,
            long iPerPage,
            long md,
            string sLangIso3)
        {
            #region Authorization

            if (!AuthorizationManager.IsAuthorized)
            {
                // Unauthorized path: null Items, zero TimeStamp, BL error.
                return new GetOperationsCompletedEventArgs(null, 0,
                    new CallError(CallError.ErrorTypes.BL));
            }

            #endregion

            var tr = await Core.DAL.OperationsManager.GetOperations(token, iPage, iPerPage,md, sLangIso3,
                AuthorizationManager.AuthorizationToken);

            if (tr.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(tr.Error);
            }

            return tr;
        }

        #endregion

        #region static async Task<GetCurrentBetsCompletedEventArgs> GetCurrentBetsTaskAsync(CancellationToken token, long iPage, long iPerPage, long md, string sLangIso3)

        /// <summary>
        /// Same sequence for the list of current bets, yielding CommonBet items.
        /// </summary>
        public static async Task<GetCurrentBetsCompletedEventArgs> GetCurrentBetsTaskAsync(CancellationToken token,
            long iPage,
            long iPerPage,
            long md,
            string sLangIso3)
        {
            #region Authorization

            if (!AuthorizationManager.IsAuthorized)
            {
                return new GetCurrentBetsCompletedEventArgs(null, 0,
                    new CallError(CallError.ErrorTypes.BL));
            }

            #endregion

            var tr = await Core.DAL.OperationsManager.GetCurrentBets(token, iPage, iPerPage, md, sLangIso3,
                AuthorizationManager.AuthorizationToken);

            if (tr.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(tr.Error);
            }

            return tr;
        }

        #endregion

        #region static async Task<GetCalcualtedBetsCompletedEventArgs> GetCalcualtedBetsTaskAsync(CancellationToken token, long iPage, long iPerPage, DateTime? date, long md, string sLangIso3)

        /// <summary>
        /// Differs from the other list calls only by the nullable date filter, passed through as
        /// is, and by a result that also carries AvailableDates.
        /// </summary>
        public static async Task<GetCalcualtedBetsCompletedEventArgs> GetCalcualtedBetsTaskAsync(CancellationToken token,
            long iPage,
            long iPerPage,
            DateTime? date,
            long md,
            string sLangIso3)
        {
            #region Authorization

            if (!AuthorizationManager.IsAuthorized)
            {
                // Both items and availableDates are null here, so AvailableDates must be
                // null-checked as well.
                return new GetCalcualtedBetsCompletedEventArgs(null,null, 0,
                    new CallError(CallError.ErrorTypes.BL));
            }

            #endregion

            var tr = await Core.DAL.OperationsManager.GetCalcualtedBets(token, iPage, iPerPage, date, md, sLangIso3,
                AuthorizationManager.AuthorizationToken);

            if (tr.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(tr.Error);
            }

            return tr;
        }

        #endregion

        #region static async Task<CancelWithdrawRequestCompletedEventArgs> CancelWithdrawRequestTaskAsync(CancellationToken token, long id, string sLangIso3)

        /// <summary>
        /// Asks the data layer to cancel the withdraw request with the given id; the outcome
        /// arrives in Success.
        /// </summary>
        public static async Task<CancelWithdrawRequestCompletedEventArgs> CancelWithdrawRequestTaskAsync(CancellationToken token,
            long id,
            string sLangIso3)
        {
            #region Authorization

            if (!AuthorizationManager.IsAuthorized)
            {
                // Success is null rather than false on this path, letting callers tell "not
                // attempted" from a refusal.
                return new CancelWithdrawRequestCompletedEventArgs(null,
                    new CallError(CallError.ErrorTypes.BL));
            }

            #endregion

            var tr = await Core.DAL.OperationsManager.CancelWithdrawRequest(token, id, sLangIso3,
                AuthorizationManager.AuthorizationToken);

            if (tr.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(tr.Error);
            }

            return tr;
        }

        #endregion

        #region static async Task<GetUrlForCupisCompletedEventArgs> GetUrlForCupisTaskAsync(CancellationToken token, long id, string sLangIso3)

        /// <summary>
        /// Fetches a Cupis URL for the given id through the same gate.
        /// </summary>
        public static async Task<GetUrlForCupisCompletedEventArgs> GetUrlForCupisTaskAsync(CancellationToken token,
            long id,
            string sLangIso3)
        {
            #region Authorization

            if (!AuthorizationManager.IsAuthorized)
            {
                // CupisUrl is null whenever this branch is taken.
                return new GetUrlForCupisCompletedEventArgs(null,
                    new CallError(CallError.ErrorTypes.BL));
            }

            #endregion

            var tr = await Core.DAL.OperationsManager.GetUrlForCupis(token, id, sLangIso3,
                AuthorizationManager.AuthorizationToken);

            if (tr.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(tr.Error);
            }

            return tr;
        }

        #endregion

        #endregion

        #region Nested Types

        #region GetWithdrawalsCompletedEventArgs

        #region PaginatedResultEventArgs

        /// <summary>
        /// Shared base for paged list results; T is limited to reference types and the items are
        /// keyed by a long.
        /// </summary>
        [Serializable]
        public abstract class PaginatedResultEventArgs<T> :
            BasePayloadCompletedEventArgs<T>
            where T : class
        {
            /// <summary>
            /// Holds the current page's items; ApplyChanges in the subclasses replaces this
            /// reference.
            /// </summary>
            public Dictionary<long, T> Items;
            public long PagesCount;
            public long TotalItemsCount;

            #region Constructor

            /// <summary>
            /// items goes both to the base constructor and to the Items field, so both refer to the
            /// same dictionary instance.
            /// </summary>
            public PaginatedResultEventArgs(Dictionary<long, T> items,
                long TimeStamp,
                CallError error)
                : base(items, TimeStamp, error)
            {
                // Both counts start at 0 whatever items holds, so they read 0 unless assigned
                // after construction.
                TotalItemsCount = 0;
                PagesCount = 0;
                Items = items;
            }

            #endregion
        }

        #endregion

        #region Class GetWithdrawalsCompletedEventArgs

        /// <summary>
        /// Paged withdrawals result, keyed by long.
        /// </summary>
        [Serializable]
        public class GetWithdrawalsCompletedEventArgs :
            PaginatedResultEventArgs<Withdrawal>
        {
            #region Constructor

            public GetWithdrawalsCompletedEventArgs(Dictionary<long, Withdrawal> items, long TimeStamp, CallError error)
                : base(items, TimeStamp, error)
            {
            }

            #endregion

            #region Methods

            #region async Task ApplyChanges(BasePayloadCompletedEventArgs<Withdrawal> modifyInfo)

            /// <summary>
            /// Swaps in the NewOrModifiedItems dictionary rather than merging it, so any key
            /// missing from modifyInfo is gone afterwards. With no await, the assignment runs
            /// synchronously and the returned task is already complete.
            /// </summary>
            public override async Task ApplyChanges(BasePayloadCompletedEventArgs<Withdrawal> modifyInfo,
                CommonCart Cart,
                bool GcCollect = false)
            {
                Items = modifyInfo.NewOrModifiedItems;
            }

            #endregion

            #endregion
        }

        #endregion

        #endregion

        #region GetOperationsCompletedEventArgs

        #region Class GetOperationsCompletedEventArgs

        /// <summary>
        /// Paged operations result.
        /// </summary>
        [Serializable]
        public class GetOperationsCompletedEventArgs :
            PaginatedResultEventArgs<Operation>
        {
            #region Constructor

            public GetOperationsCompletedEventArgs(Dictionary<long, Operation> items, long TimeStamp, CallError error)
                : base(items, TimeStamp, error)
            {
            }

            #endregion

            #region Nested Exported Members

            #region Methods

            #region async Task ApplyChanges(BasePayloadCompletedEventArgs<Operation> modifyInfo)

            public override async Task ApplyChanges(BasePayloadCompletedEventArgs<Operation> modifyInfo,
                CommonCart Cart,
                bool GcCollect = false)
            {
                // The assignment runs as a task on the default scheduler and is awaited, so Items
                // has been replaced by the time the returned task completes, but possibly on
                // another thread.
                await Task.Factory.StartNew(() => { Items = modifyInfo.NewOrModifiedItems; });
            }

            #endregion

            #endregion

            #endregion
        }

        #endregion

        #endregion

        #region class GetCurrentBetsCompletedEventArgs

        /// <summary>
        /// Paged result for current bets, sharing the CommonBet item type with the calculated-bets
        /// result.
        /// </summary>
        [Serializable]
        public class GetCurrentBetsCompletedEventArgs :
            PaginatedResultEventArgs<CommonBet>
        {
            #region Constructor

            public GetCurrentBetsCompletedEventArgs(Dictionary<long, CommonBet> items, long TimeStamp, CallError error)
                : base(items, TimeStamp, error)
            {
            }

            #endregion

            #region Nested Exported Members

            #region Methods

            #region async Task ApplyChanges(BasePayloadCompletedEventArgs<CommonBet> modifyInfo)

            public override async Task ApplyChanges(BasePayloadCompletedEventArgs<CommonBet> modifyInfo,
                CommonCart Cart,
                bool GcCollect = false)
            {
                // Same whole-dictionary replacement as the operations result; entries not present
                // in modifyInfo do not survive.
                await Task.Factory.StartNew(() => { Items = modifyInfo.NewOrModifiedItems; });
            }

            #endregion

            #endregion

            #endregion
        }

        #endregion

        #region GetCalcualtedBetsCompletedEventArgs

        #region Class GetCalcualtedBetsCompletedEventArgs

        /// <summary>
        /// Calculated-bets page plus a date-keyed dictionary of long values returned alongside it.
        /// </summary>
        [Serializable]
        public class GetCalcualtedBetsCompletedEventArgs :
            PaginatedResultEventArgs<CommonBet>
        {
            /// <summary>
            /// Set only by the constructor; ApplyChanges replaces Items and leaves this dictionary
            /// as it was.
            /// </summary>
            public Dictionary<DateTime, long> AvailableDates;

            #region Constructor

            public GetCalcualtedBetsCompletedEventArgs(Dictionary<long, CommonBet> items,
                Dictionary<DateTime, long> availableDates,
                long TimeStamp,
                CallError error)
                : base(items, TimeStamp, error)
            {
                AvailableDates = availableDates;
            }

            #endregion

            #region Nested Exported Members

            #region Methods

            #region async Task ApplyChanges(BasePayloadCompletedEventArgs<CommonBet> modifyInfo)

            /// <summary>
            /// Replaces Items only, so AvailableDates can still describe the data received before
            /// the change.
            /// </summary>
            public override async Task ApplyChanges(BasePayloadCompletedEventArgs<CommonBet> modifyInfo,
                CommonCart Cart,
                bool GcCollect = false)
            {
                await Task.Factory.StartNew(() => { Items = modifyInfo.NewOrModifiedItems; });
            }

            #endregion

            #endregion

            #endregion
        }

        #endregion

        #endregion

        #region class CancelWithdrawRequestCompletedEventArgs

        /// <summary>
        /// Non-paged result of a cancel request; the error travels through
        /// BaseApiCallCompletedEventArgs.
        /// </summary>
        public class CancelWithdrawRequestCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            #region Fields

            /// <summary>
            /// Three states: true, false, or null when the call was blocked by the authorization
            /// gate.
            /// </summary>
            public bool? Success;

            #endregion

            #region Constructor

            /// <summary>
            /// Stores success as given; no check ties it to whether error is null.
            /// </summary>
            public CancelWithdrawRequestCompletedEventArgs(bool? success, CallError error) : base(error)
            {
                Success = success;
            }

            #endregion
        }

        #endregion

        #region class GetUrlForCupisCompletedEventArgs

        /// <summary>
        /// Non-paged result holding a single URL string from the data layer.
        /// </summary>
        public class GetUrlForCupisCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            #region Fields

            public string CupisUrl;

            #endregion

            #region Constructor

            /// <summary>
            /// cupisUrl is stored as given, with no null or format check.
            /// </summary>
            public GetUrlForCupisCompletedEventArgs(string cupisUrl, CallError error) : base(error)
            {
                CupisUrl = cupisUrl;
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
