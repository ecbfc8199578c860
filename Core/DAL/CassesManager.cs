/*
 * Fetches the list of cash desks through a CassesSource and turns the reply into Cashbox objects.
 * One instance, built by the static constructor, holds the source. GetCassesTaskAsync awaits the
 * source's reply for the given language and passes it to ParseGetCassesReply. That method reads a
 * dictionary nested two levels deep in the reply and flattens the entry lists under each of its
 * keys into one list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using Core.BL.Managers;
using Core.BL;
using GetCassesCompletedEventArgs = Core.BL.Managers.CassesManager.GetCassesCompletedEventArgs;


namespace Core.DAL
{

  public class CassesManager
  {
    private static CassesManager instance;
    private CassesSource source;

    static CassesManager()
    {
      instance = new CassesManager();
    }


    protected CassesManager()
    {
      this.source = new CassesSource();
    }


    private GetCassesCompletedEventArgs ParseGetCassesReply(ApiCallCompletedEventArgs args)
    {
      // Stays null when the reply already carries an error, so callers get a null list together
      // with that error.
      List<Cashbox> t = (List<Cashbox>) null;
      if (args.Error == null)
      {
        try
        {
          t = new List<Cashbox>();
          // If either nested dictionary check fails, the loops are skipped and an empty, non-null
          // list is returned with no error.
          if (BaseParser.HasOptionalAttribute(args.Reply, i.a(31877), typeof (Dictionary<string, object>), i.a(17251)) && BaseParser.HasOptionalAttribute(args.Reply[i.a(31877)], i.a(31872), typeof (Dictionary<string, object>), i.a(17251)))
          {
            Dictionary<string, object> dictionary = (args.Reply[i.a(31877)] as Dictionary<string, object>)[i.a(31872)] as Dictionary<string, object>;
            using (Dictionary<string, object>.KeyCollection.Enumerator enumerator = dictionary.Keys.GetEnumerator())
            {
              while (enumerator.MoveNext())
              {
                string current = enumerator.Current;
                // A value that is not a list makes the as-cast yield null, so GetEnumerator throws
                // and the catch reports a parse error.
                using (List<object>.Enumerator enumerator1 = (dictionary[current] as List<object>).GetEnumerator())
                {
                  while (enumerator1.MoveNext())
                  {
                    Dictionary<string, object> current1 = (Dictionary<string, object>) enumerator1.Current;
                    t.Add(new Cashbox()
                    {
                      City = Convert.ToString(current1[i.a(30626)]),
                      Number = (long)current1[i.a(31863)],
                      Address = Convert.ToString(current1[i.a(31852)]),
                      WorkTime = Convert.ToString(current1[i.a(31851)])
                    });
                  }
                }
              }
            }
          }
        }
        catch (Exception exception)
        {
          // Drops any partly filled list so that a failed parse never returns partial data.
          t = null;
          args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, exception.Message, null, null);
        }
      }
      return new GetCassesCompletedEventArgs(t, args.Error);
    }


    public static async Task<GetCassesCompletedEventArgs> GetCassesTaskAsync(CancellationToken token, string LangIso3)
    {
        CassesManager manager = CassesManager.instance;
        ApiCallCompletedEventArgs reply = await CassesManager.instance.source.GetCassesTask(token, LangIso3);
        return manager.ParseGetCassesReply(reply);
    }
  }
}
