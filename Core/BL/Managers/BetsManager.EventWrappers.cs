/*
 * Turns the event-based live-event and toto service calls into awaitable tasks. Each wrapper
 * creates a TaskCompletionSource, attaches a local handler to the matching static completion
 * event, starts the call, and returns the task. The handler detaches itself on the first raise and
 * settles the task from the reply. A reply with an error or no result yields a null result instead
 * of a faulted task. A cancelled token is checked only when the event fires, and it yields a newly
 * built args object holding an OperationCanceledException. The completion events are static and
 * shared between overloads, so every wrapper subscribed when one is raised is settled with that
 * same reply.
 */
using CommonGUIAndroid;
using HockeyApp.Android.Utils;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static Core.LineLiveData;
using static Core.SportData;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        /// <summary>
        /// The handler only calls TrySetResult, so the task is never faulted or cancelled in the
        /// TPL sense. It stays pending until GetLiveEventsBySportCompleted fires, because the token
        /// is not registered for a callback and cancelling it does not end the wait.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, Int64[] sportIds, string LangIso3)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            void Handler(object sender, SportTypePayloadCompletedEventArgs e)
            {
                // Each call's handler takes one raise and then leaves the shared event.
                GetLiveEventsBySportCompleted -= Handler;
                // Worked trace: with the token cancelled and a reply holding data, this first
                // TrySetResult wins and returns true. The later TrySetResult(e) then returns
                // false, so the caller receives the cancellation args rather than the data.
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new SportTypePayloadCompletedEventArgs(null, new OperationCanceledException(token), true, null));
                // Both failure shapes collapse to null, so callers must null-check the awaited
                // value and cannot read the error from it.
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            // Subscribing before starting the call means a reply raised synchronously inside
            // GetLiveEventsBySportAsync still reaches this handler.
            GetLiveEventsBySportCompleted += Handler;
            GetLiveEventsBySportAsync(sportIds, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// Same shape as the overload above but forwards timeStamp. Both overloads share
        /// GetLiveEventsBySportCompleted, so if both are in flight, the first reply settles both
        /// tasks.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, Int64[] sportIds, Int64 timeStamp, string LangIso3)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            void Handler(object sender, SportTypePayloadCompletedEventArgs e)
            {
                // Detaching first keeps this handler from running again when the event fires for a
                // later request.
                GetLiveEventsBySportCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new SportTypePayloadCompletedEventArgs(null, new OperationCanceledException(token), true, null));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsBySportCompleted += Handler;
            GetLiveEventsBySportAsync(sportIds, timeStamp, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// Listens on GetLiveEventsCompleted, which the eventIds overload below also uses;
        /// GetLiveEventsAsync receives only the language code here.
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            void Handler(object sender, GetSportsCompletedEventArgs e)
            {
                GetLiveEventsCompleted -= Handler;
                // Unlike the error branches, this path still hands the caller a non-null object,
                // so null means failure while a non-null value may still mean cancellation rather
                // than data.
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetSportsCompletedEventArgs(null, new OperationCanceledException(token), true, null, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsCompleted += Handler;
            GetLiveEventsAsync(LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// Passes eventIds straight to GetLiveEventsAsync; a null or empty array is not checked
        /// here and goes on as given.
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, Int64[] eventIds, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            void Handler(object sender, GetSportsCompletedEventArgs e)
            {
                GetLiveEventsCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetSportsCompletedEventArgs(null, new OperationCanceledException(token), true, null, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsCompleted += Handler;
            GetLiveEventsAsync(eventIds, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// GetLiveEventsDetailedCompleted is also attached to by the other detailed overloads, so
        /// overlapping detailed requests are settled by whichever reply is raised first. This one
        /// forwards the ids and language code.
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, Int64[] ids, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            void Handler(object sender, GetSportsCompletedEventArgs e)
            {
                GetLiveEventsDetailedCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetSportsCompletedEventArgs(null, new OperationCanceledException(token), true, null, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsDetailedCompleted += Handler;
            GetLiveEventsDetailedAsync(ids, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// The variant without ids, calling GetLiveEventsDetailedAsync with only the language code.
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            void Handler(object sender, GetSportsCompletedEventArgs e)
            {
                GetLiveEventsDetailedCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetSportsCompletedEventArgs(null, new OperationCanceledException(token), true, null, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsDetailedCompleted += Handler;
            GetLiveEventsDetailedAsync(LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// forced defaults to false and is forwarded unchanged together with timeStamp; no other
        /// overload shown passes it.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, Int64 timeStamp, string LangIso3, bool forced = false)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            void Handler(object sender, SportTypePayloadCompletedEventArgs e)
            {
                GetLiveEventsDetailedCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new SportTypePayloadCompletedEventArgs(null, new OperationCanceledException(token), true, null));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsDetailedCompleted += Handler;
            GetLiveEventsDetailedAsync(timeStamp, LangIso3, forced);
            return tcs.Task;
        }
        /// <summary>
        /// Argument order differs from the by-sport overload: timeStamp precedes ids here, while
        /// that overload takes sportIds before timeStamp.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, Int64 timeStamp, Int64[] ids, string LangIso3)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            void Handler(object sender, SportTypePayloadCompletedEventArgs e)
            {
                GetLiveEventsDetailedCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new SportTypePayloadCompletedEventArgs(null, new OperationCanceledException(token), true, null));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetLiveEventsDetailedCompleted += Handler;
            GetLiveEventsDetailedAsync(timeStamp, ids, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// Forwards showEventsAfterDate and date unchanged to GetFutureLiveEventsAsync; the date is
        /// not converted or range-checked here.
        /// </summary>
        public static Task<GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken token, bool showEventsAfterDate, DateTime date, string LangIso3)
        {
            TaskCompletionSource<GetFutureLiveEventsCompletedEventArgs> tcs = new TaskCompletionSource<GetFutureLiveEventsCompletedEventArgs>();
            void Handler(object sender, GetFutureLiveEventsCompletedEventArgs e)
            {
                GetFutureLiveEventsCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetFutureLiveEventsCompletedEventArgs(null, new OperationCanceledException(token), false, null, false, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetFutureLiveEventsCompleted += Handler;
            GetFutureLiveEventsAsync(showEventsAfterDate, date, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// page and perPage pass through as given, with no range check, so paging rules are left to
        /// GetTotoListAsync.
        /// </summary>
        public static Task<GetTotoListCompletedEventArgs> GetTotoListTaskAsync(CancellationToken token, bool archive, Int64 page, Int64 perPage, string LangIso3)
        {
            TaskCompletionSource<GetTotoListCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoListCompletedEventArgs>();
            void Handler(object sender, GetTotoListCompletedEventArgs e)
            {
                GetTotoListCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetTotoListCompletedEventArgs(null, new OperationCanceledException(token), false, null, false, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetTotoListCompleted += Handler;
            GetTotoListAsync(archive, page, perPage, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// Returns GetTotoListCompletedEventArgs like GetTotoListTaskAsync but listens on its own
        /// GetTotoBetsListCompleted event, so the two do not settle each other's tasks. authToken
        /// is forwarded unchanged.
        /// </summary>
        public static Task<GetTotoListCompletedEventArgs> GetTotoBetsListTaskAsync(CancellationToken token, Int64 Id, string authToken, string LangIso3)
        {
            TaskCompletionSource<GetTotoListCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoListCompletedEventArgs>();
            void Handler(object sender, GetTotoListCompletedEventArgs e)
            {
                GetTotoBetsListCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetTotoListCompletedEventArgs(null, new OperationCanceledException(token), false, null, false, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetTotoBetsListCompleted += Handler;
            GetTotoBetsListAsync(Id, authToken, LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// The pick arrays win_first, draw and win_second are forwarded alongside evts as separate
        /// arrays; nothing here checks that their lengths match.
        /// </summary>
        public static Task<TotoCheckoutCompletedEventArgs> CheckoutTotoTaskAsync(CancellationToken token, Int64 Id, Decimal sum, Int64[] evts, Int64[] win_first, Int64[] draw, Int64[] win_second, string authToken, string hash, string langIso3)
        {
            TaskCompletionSource<TotoCheckoutCompletedEventArgs> tcs = new TaskCompletionSource<TotoCheckoutCompletedEventArgs>();
            void Handler(object sender, TotoCheckoutCompletedEventArgs e)
            {
                TotoCheckoutCompleted -= Handler;
                // A cancelled token replaces the service reply with the cancelled args only when
                // the reply carries an error or no result, so a processed checkout is passed on.
                if (token.IsCancellationRequested && (e.Error != null || e.Result == null))
                    tcs.TrySetResult(new TotoCheckoutCompletedEventArgs(null, new OperationCanceledException(token), false, null, false));
                // Trace: with the token cancelled and a reply that has a result, the guarded
                // branch above is skipped and e is returned. With the token cancelled and a reply
                // that has an error, the cancellation args are set first, and this
                // TrySetResult(null) returns false.
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            TotoCheckoutCompleted += Handler;
            // Subscribed before this call, so a synchronous completion from CheckoutTotoAsync is
            // still caught.
            CheckoutTotoAsync(Id,sum,evts,win_first,draw,win_second,authToken,hash,langIso3);
            return tcs.Task;
        }
        /// <summary>
        /// WinCount is forwarded between Id and page, in the order GetTotoBetsAsync takes it.
        /// </summary>
        public static Task<GetTotoBetsCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken token, Int64 Id, Int64 WinCount, Int64 page, Int64 perPage, string LangIso3)
        {
            TaskCompletionSource<GetTotoBetsCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoBetsCompletedEventArgs>();
            void Handler(object sender, GetTotoBetsCompletedEventArgs e)
            {
                GetTotoBetsCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetTotoBetsCompletedEventArgs(null, new OperationCanceledException(token), false, null, false, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetTotoBetsCompleted += Handler;
            GetTotoBetsAsync(Id,WinCount,page,perPage,LangIso3);
            return tcs.Task;
        }
        /// <summary>
        /// Same pattern on GetTotoWinBetsCompleted; unlike GetTotoBetsTaskAsync it takes no
        /// WinCount.
        /// </summary>
        public static Task<GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsTaskAsync(CancellationToken token, Int64 Id, Int64 page, Int64 perPage, string LangIso3)
        {
            TaskCompletionSource<GetTotoWinBetsCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoWinBetsCompletedEventArgs>();
            void Handler(object sender, GetTotoWinBetsCompletedEventArgs e)
            {
                GetTotoWinBetsCompleted -= Handler;
                if (token.IsCancellationRequested)
                    tcs.TrySetResult(new GetTotoWinBetsCompletedEventArgs(null, new OperationCanceledException(token), false, null, false, false));
                if (e.Error != null)
                    tcs.TrySetResult(null);
                else if (e.Result == null)
                    tcs.TrySetResult(null);
                else
                    tcs.TrySetResult(e);
            }
            GetTotoWinBetsCompleted += Handler;
            GetTotoWinBetsAsync(Id,page,perPage,LangIso3);
            return tcs.Task;
        }
    }
    
}
