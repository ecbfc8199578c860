/*
 * Gives business-layer callers the region-permission check by forwarding each call to the
 * data-layer GeolocationManager of the same name, with one overload taking coordinates and one a
 * country code. It also defines the result type those calls return.
 */
using Core.DAL;
using Core.DL;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public static class GeolocationManager
    {
        static GeolocationManager()
        {
        }

        #region Completed
        /// <summary>
        /// Carries the permission flag, while the call error passed in is kept by the base class.
        /// </summary>
        [Serializable]
        public class IsAllowedRegionCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public bool IsAllowed;
            public IsAllowedRegionCompletedEventArgs(bool isAllowed, CallError error) : base(error)
            {
                this.IsAllowed = isAllowed;
            }
        }
        #endregion

        #region API
        public static async Task<IsAllowedRegionCompletedEventArgs> IsAllowedRegionTaskAsync(CancellationToken token, double latitude, double longitude, string LangIso3)
        {
            // The data-layer result is awaited and returned unchanged, with no extra handling of
            // errors or cancellation.
            return await Core.DAL.GeolocationManager.IsAllowedRegionTaskAsync(token, latitude, longitude, LangIso3);
        }

        public static async Task<IsAllowedRegionCompletedEventArgs> IsAllowedRegionTaskAsync(CancellationToken token, string countryIso, string LangIso3)
        {
            return await Core.DAL.GeolocationManager.IsAllowedRegionTaskAsync(token, countryIso, LangIso3);
        }
        #endregion
    }
}
