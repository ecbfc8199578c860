/*
 * Asks a GeolocationSource whether a region is allowed and reads the boolean answer from the
 * reply. One instance, built by the static constructor, holds the source. Both overloads of
 * IsAllowedRegionTaskAsync, one taking coordinates and one taking a country code, await the source
 * and then pass the reply to the same parser.
 */
using System;
using Core.DL;
using Core.BL.Managers;
using System.Threading;
using System.Threading.Tasks;
using IsAllowedRegionCompletedEventArgs = Core.BL.Managers.GeolocationManager.IsAllowedRegionCompletedEventArgs;


namespace Core.DAL
{
  public class GeolocationManager
  {
    private static GeolocationManager instance;
    private GeolocationSource source;

    static GeolocationManager()
    {
      instance = new GeolocationManager();
    }


    protected GeolocationManager()
    {
      this.source = new GeolocationSource();
    }


    private IsAllowedRegionCompletedEventArgs ParseIsAllowedRegionReply(ApiCallCompletedEventArgs args)
    {
      // Also the result when the reply already carries an error, because parsing is then skipped.
      bool t = false;
      if (args.Error == null)
      {
        try
        {
          BaseParser.CheckAttribute(args.Reply, i.a(31837), typeof (bool), i.a(17251));
          // The unboxing cast needs a boxed bool; any other type throws and is caught below.
          t = (bool)args.Reply[i.a(31837)];
        }
        catch (Exception ex)
        {
          Logging.Error(ex.Message);
          args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null, null);
          // A failed parse therefore reads as not allowed, so callers must check Error to tell a
          // refusal from a failure.
          t = false;
        }
      }
      return new IsAllowedRegionCompletedEventArgs(t, args.Error);
    }


    public static async Task<IsAllowedRegionCompletedEventArgs> IsAllowedRegionTaskAsync(CancellationToken token, double latitude, double longitude, string LangIso3)
    {
        GeolocationManager manager = GeolocationManager.instance;
        ApiCallCompletedEventArgs reply = await GeolocationManager.instance.source.IsAllowedRegionTask(token, latitude, longitude, LangIso3);
        return manager.ParseIsAllowedRegionReply(reply);
    }


    public static async Task<IsAllowedRegionCompletedEventArgs> IsAllowedRegionTaskAsync(CancellationToken token, string countryIso, string LangIso3)
    {
        GeolocationManager manager = GeolocationManager.instance;
        ApiCallCompletedEventArgs reply = await GeolocationManager.instance.source.IsAllowedRegionTask(token, countryIso, LangIso3);
        return manager.ParseIsAllowedRegionReply(reply);
    }
  }
}
