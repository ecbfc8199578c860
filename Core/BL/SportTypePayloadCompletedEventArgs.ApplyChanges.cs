/*
 * Applies incoming web-socket messages to the tracked sport data and copies fresh names onto
 * tracked items. ApplyWebSocketChanges checks the message counter for a gap, processes the
 * message, stores its counter and then raises OnGetChangesNeeded. On an exception it resets the
 * socket state and HttpModifyDate before raising it. SynchroniseNames walks sports, then
 * championships, then events by key.
 */
namespace Core.BL
{
  using System;
  using System.Collections.Generic;
  using Managers;
  using System.Threading.Tasks;
  public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
  {
    /// <summary>
    /// Messages are handled one at a time under socketMessageLock, so the counter check, the apply step and the
    /// counter update never interleave between two messages.
    /// </summary>
    public override async Task ApplyWebSocketChanges(BetsManager.WebSocketMessageReceivedEventArgs obj)
    {
      // StartNew with an async lambda returns a Task<Task>. The double await makes the caller wait
      // for the inner work to finish, not just for it to start.
      await await Task.Factory.StartNew(async () =>
      {
        socketMessageLock.Wait();
        try
        {
          try
          {
            // A gap is a counter more than one past the last applied, for example 5 stored and 7
            // arriving. While the stored counter is 0, any counter is accepted.
            if ((WebSocketCurrentMessageCounter > 0 && obj.WebSocketMessageArgs.Counter > WebSocketCurrentMessageCounter + 1))
            {
              ResetSocketState();
              OnGetChangesNeeded();
              return;
            }
            ProcessSocketMessage(obj);
            // The counter moves forward only after processing succeeds, so a message that throws
            // leaves it unchanged.
            WebSocketCurrentMessageCounter = obj.WebSocketMessageArgs.Counter;
            if (HttpModifyDate <= 0)
            {
              OnGetChangesNeeded();
              return;
            }
            if (HttpModifyDate <= SocketModifyDate)
            {
              OnGetChangesNeeded();
              return;
            }
            OnGetChangesNeeded();
            var _ = obj.WebSocketMessageArgs.MessageType;
          }
          catch (Exception ex)
          {
            Console.WriteLine(ex.StackTrace);
            ResetSocketState();
            // Zeroing HttpModifyDate makes the next message take the HttpModifyDate <= 0 branch.
            HttpModifyDate = 0;
            OnGetChangesNeeded();
          }
        }
        finally
        {
          socketMessageLock.Release();
        }
      });
    }


    public async Task SynchroniseNames(Dictionary<long, SportType> newValue)
    {
      await Task.Factory.StartNew(() =>
      {
        try
        {
          foreach (var s in newValue)
          {
            // Items that are not already tracked are skipped, never added. Only names and
            // home/away labels are copied across.
            if (!NewOrModifiedItems.ContainsKey(s.Key))
              continue;
            SportType sport = NewOrModifiedItems[s.Key];
            sport.Name = s.Value.Name;
            foreach (var c in s.Value.Championships)
            {
              if (!sport.Championships.ContainsKey(c.Key))
                continue;
              Championship champ = sport.Championships[c.Key];
              champ.Name = c.Value.Name;
              foreach (var e in c.Value.Events)
              {
                if (!champ.Events.ContainsKey(e.Key))
                  continue;
                SportEvent ev = champ.Events[e.Key];
                ev.Home = e.Value.Home;
                ev.Away = e.Value.Away;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine(ex.StackTrace);
          ResetSocketState();
          HttpModifyDate = 0;
          OnGetChangesNeeded();
        }
      });
    }


    public delegate void NamesSynchronisedEventHandler(System.Collections.Generic.Dictionary<long, SportType> args, object sender);

    public delegate void DateCollectionChangedEventHandler(object sender, DatesCollectionChangedEventArgs args);

    public delegate void GetChangesNeededEventHandler(long ModifyDate);

  }
}
