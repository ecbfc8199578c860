/*
 * Turns raw websocket traffic into typed event args, sends each message to the handler for its
 * socket, and rebuilds lost sockets after a delay that doubles on each reconnect. Incoming
 * messages are handled one at a time: a lock guards the pending count, and a semaphore admits one
 * handler at a time. When more than five messages are pending, the cancellation token is replaced
 * so that waiting handlers give up. A separate loop repeats the API check while it keeps returning
 * a custom user message error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

using System.Collections.Generic;

using Core.DL;
using Core.BL;
using Core.DAL;

using fastJSON;

using WebSocket4Net;

namespace Core.DL
{
  public partial class BaseSource
  {
    /// <summary>
    /// Loops until the check returns no error or an error with any code other than
    /// CustomUserMessage. An exception in one pass is logged and the loop runs again. The finally
    /// block always raises the modal event and releases ApiCheckSemaphore, however the loop ends.
    /// </summary>
    protected async Task ApiCheckTask()
    {
      try
      {
        while (true)
        {
          try
          {
            var callError = await ApiCheckTask(CancellationToken.None);
            if (callError.Error == null || callError.Error.Code != (long)APIErrorCodes.CustomUserMessage)
            {
              break;
            }
            await Task.Factory.StartNew(() =>
            {
              try
              {
              }
              catch (Exception ex)
              {
                Logging.Error(ex.Message);
              }
            });
          }
          catch (Exception ex)
          {
            Logging.Error(ex.Message);
          }
        }
      }
      catch (Exception ex)
      {
        Logging.Error(ex.Message);
      }
      finally
      {
        MODAL_USER_MESSAGE_EVENT?.Invoke(this, new ModalUserMessageEventArgs(null, null, true));

        ApiCheckSemaphore.Release();
      }
    }
    /// <summary>
    /// Never throws to the caller, because every failure is returned as a Parse CallError inside
    /// the args. The JSON is parsed on a thread-pool task.
    /// </summary>
    protected static async Task<WebSocketMessageRawDataReceivedEventArgs> ParseWebSocketDataAsync(string jMsg, WebSocketType wsType)
    {
      WebSocketMessageRawDataReceivedEventArgs result;
      // The error code starts as GeneralError, so a failure while parsing the JSON text itself
      // reports GeneralError.
      var errorCode = ParseErrorCodes.GeneralError;
      try
      {
        var dicMsg = await Task.Factory.StartNew(() => JSON.Parse(jMsg) as Dictionary<string, object>);
        // From this point on, any exception is reported with EnvelopeError.
        errorCode = ParseErrorCodes.EnvelopeError;
        BaseParser.CheckAttribute(dicMsg, BaseParser.KnownAttributes.CorrelationId.ToString(), typeof(long), BaseParser.LogAttributes.Yes.ToString());
        BaseParser.CheckAttribute(dicMsg, BaseParser.KnownAttributes.ServiceId.ToString(), typeof(long), BaseParser.LogAttributes.Yes.ToString());
        BaseParser.CheckAttribute(dicMsg, BaseParser.KnownAttributes.Message.ToString(), typeof(long), BaseParser.LogAttributes.Yes.ToString());
        BaseParser.CheckAttribute(dicMsg, BaseParser.KnownAttributes.TransactionData.ToString(), typeof(Dictionary<string, object>), BaseParser.LogAttributes.Yes.ToString());
        var CorrelationId = (long)dicMsg[BaseParser.KnownAttributes.CorrelationId.ToString()];
        var ServiceId = (long)dicMsg[BaseParser.KnownAttributes.ServiceId.ToString()];
        // fastJSON yields integers as long, so the value is unboxed as long before it is cast to
        // the enum.
        var Message = (WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType)(long)dicMsg[BaseParser.KnownAttributes.Message.ToString()];
        var TransactionData = dicMsg[BaseParser.KnownAttributes.TransactionData.ToString()] as Dictionary<string, object>;
        result = new WebSocketMessageRawDataReceivedEventArgs(ServiceId, wsType, Message, CorrelationId, TransactionData);
      }
      catch (Exception ex)
      {
        result = new WebSocketMessageRawDataReceivedEventArgs(new CallError(CallError.ErrorTypes.Parse, (int)errorCode, null, ex.Message));
      }
      return result;
    }
    
    
    protected internal static async void StartWebsocketServerIPRotation()
    {
      if (CanUseWebSocket)
      {
        // The counter is pre-incremented, so the first rotation passes 1. The index is passed by
        // ref, so the selector can update the stored position.
        currentWebsocketServer = (CoreWebsocketServer)CyclicSourceSelector(++websocketReconnectCount, CoreWebsocketIPs, ref currentWebsocketServerIndex);
      }
    }

    protected internal static async void HandleWebSocketDisconnection(Object websocketInstance)
    {
      if (CanUseWebSocket)
      {
        // Does nothing when CanUseWebSocket is false. Otherwise the socket type is looked up from
        // the instance before the handler is called.
        webSocketConnectionLostHandler.Invoke(websocketInstance, GetWebSocketTypebyInstance(websocketInstance));
      }
    }
    
    /// <summary>
    /// Clears the received flag for the socket type and stops its reconnect timer. LineBets has no
    /// timer. It then waits the stored delay, doubles that delay while it is below the maximum, and
    /// starts the socket again. Example: with a delay of 40 and a maximum of 60, 40 is below 60, so
    /// the next delay becomes 80 and stays at 80 from then on.
    /// </summary>
    protected internal static async Task ReconnectWebSocketAsync(WebSocket4Net.WebSocket websocket)
    {
      var wsType = GetWebSocketTypebyInstance(websocket);
      try
      {
        if (CanUseWebSocket)
        {
          switch (wsType)
          {
            case WebSocketType.LiveBets:
              {
                LiveBetsWsMessageReceived = false;
                liveBetsReconnectTimer.Stop();
                break;
              }
            case WebSocketType.LineBets:
              {
                LineBetsWsMessageReceived = false;
                break;
              }
            case WebSocketType.LiveScores:
              {
                LiveScoresWsMessageReceived = false;
                liveScoresReconnectTimer.Stop();
                break;
              }
            case WebSocketType.Unknown:
              break;
          }
          if (WsReconnectionSeconds.ContainsKey(wsType))
          {
            // The sleep runs on a thread-pool task, so the caller's thread is not blocked. A type
            // with no entry in the map reconnects at once.
            await Task.Factory.StartNew(() => Thread.Sleep(TimeSpan.FromSeconds(WsReconnectionSeconds[wsType])));
            if (WsReconnectionSeconds[wsType] < MaxWsReconnectTimeInSeconds)
            {
              WsReconnectionSeconds[wsType] *= 2;
            }
          }
          InitializeWebSocket(wsType, null, null);
        }
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// The pending count includes this call. When a sixth message arrives, the current token is
    /// cancelled and replaced, so every handler still blocked in Wait on the old token gets
    /// OperationCanceledException, logs a warning and drops its message.
    /// </summary>
    protected internal static async void WebsocketServerConnectedServerEventHandler(object sender, EventArgs wsccsArgs)
    {
      lock (WsMessageLock)
      {
        PendingWsMessages++;
        if (PendingWsMessages > 5)
        {
          WsMessageCancellation.Cancel();
          WsMessageCancellation = new CancellationTokenSource();
        }
      }
      var semaphoreAcquired = false;
      try
      {
        try
        {
          // This is a blocking wait, so only one message is parsed and dispatched at a time.
          WsMessageSemaphore.Wait(WsMessageCancellation.Token);
          semaphoreAcquired = true;

          // The sender is matched by reference against each socket instance. A sender that matches
          // none is ignored.
          if (sender == (object)LiveBetsWebSocketInstance)
          {
            LiveBetsWsMessageReceived = true;
            var wsData = await ParseWebSocketDataAsync((wsccsArgs as WebSocket4Net.MessageReceivedEventArgs).Message, WebSocketType.LiveBets);
            webSocketMessageReceivedHandler.Invoke(sender, wsData);
            // The timer is restarted only after the handler returns, so it measures the time since
            // the last handled message.
            liveBetsReconnectTimer.Stop();
            liveBetsReconnectTimer.Start();
          }
          else if (sender == (object)LiveScoresWebSocketInstance)
          {
            LiveScoresWsMessageReceived = true;
            var wsData = await ParseWebSocketDataAsync((wsccsArgs as WebSocket4Net.MessageReceivedEventArgs).Message, WebSocketType.LiveScores);
            webSocketMessageReceivedHandler.Invoke(sender, wsData);
            liveScoresReconnectTimer.Stop();
            liveScoresReconnectTimer.Start();
          }
          else if (sender == (object)LineBetsWebSocketInstance)
          {
            LineBetsWsMessageReceived = true;
            var wsData = await ParseWebSocketDataAsync((wsccsArgs as WebSocket4Net.MessageReceivedEventArgs).Message, WebSocketType.LineBets);
            webSocketMessageReceivedHandler.Invoke(sender, wsData);
          }
        }
        catch (OperationCanceledException)
        {
          Logging.Warning("WebsocketServerConnectedServerEventHandler task was canceled");
        }
        catch (Exception ex)
        {
          Logging.Error(ex.Message);
        }
      }
      finally
      {
        lock (WsMessageLock)
        {
          // The count is decremented in finally, so cancelled and failed messages also leave the
          // count.
          PendingWsMessages--;
        }

        // The flag ensures Release runs only if Wait succeeded, so a cancelled wait does not
        // release a slot it never took.
        if (semaphoreAcquired)
        {
          WsMessageSemaphore.Release();
        }
      }
    }
  }
}
