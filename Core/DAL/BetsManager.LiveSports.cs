/*
 * Wraps API calls for live sports, offline championships and filtered live sports, passing each
 * raw result through a processing step before returning it. DoAsyncLiveStart runs a background
 * live-start step only when b_ and y(token, res) hold and agc can be acquired, releasing agc on
 * early exit or in the background work's finally block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        public async Task<GetSportsCompletedEventArgs> GetLiveSports(CancellationToken ct, string token)
        {
            ApiCallCompletedEventArgs res = await _me.src.GetLiveSportsTask(ct, token);
            return await _me.f(res);
        }

        public async Task<GetSportsCompletedEventArgs> GetOfflineChampionships(CancellationToken ct, long[] CacheIDS, string token)
        {
            ApiCallCompletedEventArgs res = await _me.src.GetOfflineChampionshipsTask(ct, CacheIDS, token);
            return await _me.i(res);
        }

        public async Task DoAsyncLiveStart(string token, ApiCallCompletedEventArgs res)
        {
            bool handedOff = false;
            if (!b_)
                return;

            if (!y(token, res))
                return;

            try
            {
                if (!agc.Wait(10))
                    return;

                if (!b_)
                {
                    agc.Release();
                    return;
                }

                // Rechecked after acquiring agc, since it may have changed while waiting.
                if (!y(token, res))
                {
                    agc.Release();
                    return;
                }

                bool hasTimer = Template.ntime > 0;
                // Set before starting the work so the catch below does not release agc again, as
                // the background finally now owns that release.
                handedOff = true;
                // StartNew with an async lambda yields a Task<Task>, so awaiting it returns the
                // inner task, which agb holds.
                agb = await Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await _me.l(token);

                        if (hasTimer)
                            Thread.Sleep(15000);
                    }
                    finally
                    {
                        agc.Release();
                    }
                });

                // Without a timer the caller waits for the work to finish.
                if (Template.ntime == 0)
                {
                    await agb;
                }
            }
            catch
            {
                if (!handedOff)
                    agc.Release();
            }
        }

        public async Task<GetSportsCompletedEventArgs> GetLiveSportsFILTERED(CancellationToken ct, long[] IDS, bool bIsChamp, string token)
        {
            ApiCallCompletedEventArgs res = await _me.src.GetLiveSportsFILTEREDTask(ct, IDS, bIsChamp, token);

            return await _me.f(res);
        }
    }
}
