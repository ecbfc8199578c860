/*
 * Wraps the authorization calls (get token, renew token, renew with account info, get account
 * info) as static async methods. Each method awaits the raw call through the shared instance `_me`
 * and its `_as` source, then hands the reply to a matching Parse method. Each of these four Parse
 * methods reads the reply only when `e.Error` is null. Any exception raised while parsing is
 * logged and turned into a parse `CallError`, so callers get a result object carrying the error
 * instead of an exception. ParseToken and ParseAccountInfoDetailed are the shared readers that the
 * Parse methods build on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using System.Collections.Generic;
using Newtonsoft.Json;
using Core.DL;
using Core.Utils;
using static Core.BL.Managers.AuthorizationManager;

namespace Core.DAL
{
  public partial class AuthorizationManager
  {
    /// <summary>
    /// Sends the login through the authorization source and parses the reply; the task finishes
    /// when the call reports back.
    /// </summary>
    public async static Task<GetTokenCompletedEventArgs> GetTokenTaskAsync(CancellationToken token, string sLogin, string sPassword, string sDeviceId, int lastShowAuthFrameCode = 0)
    {
      // The reply goes to ParseGetToken on the same shared instance, so parse failures come back
      // in the result's Error, not as a thrown exception.
      ApiCallCompletedEventArgs e = await _me._as.GetTokenTask(token, sLogin, sPassword, sDeviceId, lastShowAuthFrameCode);
      return _me.ParseGetToken(e);
    }

    /// <summary>
    /// Before each field is read, CheckAttribute checks it against its expected type, with `sUrl`
    /// passed as context. `sUrl` is reassigned further down, so checks in the balance and
    /// identification sections report against different endpoint constants.
    /// </summary>
    AccountInfo ParseAccountInfoDetailed(Dictionary<string, object> node, string sUrl)
    {
      Dictionary<string, object> balance;

      var accountInfo = new AccountInfo();

      BaseParser.CheckAttribute(node, Res.AI_JSON_LOGIN, typeof(string), sUrl);
      accountInfo.Login = Convert.ToString(node[Res.AI_JSON_LOGIN]);

      // The update warning is optional, so `upl` stays unset when the reply has no such field.
      if (BaseParser.HasOptionalAttribute(node, Res.AI_JSON_UPDWARN, typeof(string), sUrl))
      {
        accountInfo.upl = Convert.ToString(node[Res.AI_JSON_UPDWARN]);
      }

      BaseParser.CheckAttribute(node, Res.AI_JSON_USERID, typeof(long), sUrl);
      // `(long)` on a boxed object is an unboxing cast and succeeds only when the stored value is
      // exactly a long. A boxed int or double would throw InvalidCastException, which the calling
      // Parse method's catch turns into a parse error.
      accountInfo.Id = (long)node[Res.AI_JSON_USERID];

      BaseParser.CheckAttribute(node, Res.AI_JSON_DOCTYPE, typeof(long), sUrl);
      accountInfo.IdType = (long) node[Res.AI_JSON_DOCTYPE];

      BaseParser.CheckAttribute(node, Res.AI_JSON_MINBETLINE, typeof(double), sUrl);
      // Amounts are checked as double and stored as decimal, so a value of 0.5 becomes 0.5m.
      accountInfo.MinBetLine = Convert.ToDecimal(node[Res.AI_JSON_MINBETLINE]);

      BaseParser.CheckAttribute(node, Res.AI_JSON_MINBETLIVE, typeof(double), sUrl);
      accountInfo.MinBetLive = Convert.ToDecimal(node[Res.AI_JSON_MINBETLIVE]);

      BaseParser.CheckAttribute(node, Res.AI_JSON_BLOCKSTAT, typeof(long), sUrl);
      accountInfo.BlockStatus = (long)node[Res.AI_JSON_BLOCKSTAT];

      BaseParser.CheckAttribute(node, Res.AI_JSON_VIPRESTR, typeof(long), sUrl);
      accountInfo.VipRestrict = (long)node[Res.AI_JSON_VIPRESTR];

      BaseParser.CheckAttribute(node, Res.AI_JSON_1POS, typeof(long), sUrl);
      accountInfo.OnePos = (long)node[Res.AI_JSON_1POS];

      BaseParser.CheckAttribute(node, Res.AI_JSON_BALANC, typeof(Dictionary<string, object>), sUrl);
      balance = node[Res.AI_JSON_BALANC] as Dictionary<string, object>;

      // From here on, the balance checks report against the account-info-detail constant rather
      // than the caller's `sUrl`.
      sUrl = Res.A_ACCOUNT_INFO_DETAIL;

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_CREDIT, typeof(double), sUrl);
      accountInfo.Balance.Credit = Convert.ToDecimal(balance[Res.AIB_JSON_CREDIT]);

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_AVAIL, typeof(double), sUrl);
      accountInfo.Balance.Available = Convert.ToDecimal(balance[Res.AIB_JSON_AVAIL]);

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_CURR_BETS, typeof(double), sUrl);
      accountInfo.Balance.CurrentBets = Convert.ToDecimal(balance[Res.AIB_JSON_CURR_BETS]);

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_TOTAL, typeof(double), sUrl);
      accountInfo.Balance.Total = Convert.ToDecimal(balance[Res.AIB_JSON_TOTAL]);

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_CURR, typeof(string), sUrl);
      accountInfo.Balance.Currency = Convert.ToString(balance[Res.AIB_JSON_CURR]);

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_REQUESTED, typeof(double), sUrl);
      accountInfo.Balance.Requested = Convert.ToDecimal(balance[Res.AIB_JSON_REQUESTED]);

      BaseParser.CheckAttribute(balance, Res.AIB_JSON_BONUS, typeof(double), sUrl);
      accountInfo.Balance.Bonus = Convert.ToDecimal(balance[Res.AIB_JSON_BONUS]);

      // The identification fields that follow report against the renew-token-with-info constant.
      sUrl = Res.A_RENEW_TOKEN_WITH_INFO;

      accountInfo.CupisState = new AccountInfo.CupisStateInfo();

      BaseParser.CheckAttribute(node, Res.SI_JSON_ST, typeof(long), sUrl);
      // The JSON number arrives as a long and is cast to the enum.
      accountInfo.CupisState.State = (AccountInfo.CupisStateInfo.IdentificationState)(long)node[Res.SI_JSON_ST];

      BaseParser.CheckAttribute(node, Res.AI_JSON_OPOSITIONS, typeof(long), sUrl);
      accountInfo.CupisState.ErrorCode = (long)node[Res.AI_JSON_OPOSITIONS];

      BaseParser.CheckAttribute(node, Res.AI_JSON_CUPISOPERATIONS, typeof(long), sUrl);
      // The value is checked as long but passes through a string to int.Parse. For example, 3L
      // becomes "3" and then 3, while a value above int.MaxValue would raise OverflowException.
      accountInfo.CupisState.OperationsCount = int.Parse(Convert.ToString(node[Res.AI_JSON_CUPISOPERATIONS]));

      return accountInfo;
    }

    /// <summary>
    /// Yields only a token, which stays null when the call already carried an error.
    /// </summary>
    RenewTokenCompletedEventArgs ParseRenewToken(ApiCallCompletedEventArgs e)
    {
      AuthToken authToken = null;

      try
      {
        if (e.Error == null)
          authToken = ParseToken(e.Reply);

      }
      catch (Exception ex)
      {
        Logging.Error(ex.Message);

        // Parsing runs only when Error was null, so this sets the error on the passed-in args,
        // which are then returned.
        e.Error = new CallError(CallError.ErrorTypes.Parse,
          (long)CallError.SpecificErrorCode.RESPONSE_PARSING_ERROR, e.Url, ex.Message, null, null);
      }

      return new RenewTokenCompletedEventArgs(authToken, e.Error);
    }

    /// <summary>
    /// On success, yields the token, optional account info and general settings. On a failed call
    /// it can still recover the user id from the reply.
    /// </summary>
    GetTokenCompletedEventArgs ParseGetToken(ApiCallCompletedEventArgs e)
    {
      Dictionary<string, object> userSettings;
      AuthToken authToken = null;
      AccountInfo accountInfo = null;

      try
      {
        if (e.Error == null)
        {
          authToken = ParseToken(e.Reply);

          // The user-settings block is optional. Without it, `accountInfo` stays null and the
          // business-layer field is left untouched.
          if (BaseParser.HasOptionalAttribute(e.Reply, Res.S_USERSETTINGS, typeof(Dictionary<string, object>), Res.A_RENEW_TOKEN))
          {
            userSettings = e.Reply[Res.S_USERSETTINGS] as Dictionary<string, object>;

            accountInfo = ParseAccountInfoDetailed(userSettings, Res.A_GET_TOKEN);

            // The business-layer field is written before the settings update. If ParseUserSettings
            // then throws, the token, the account info and this field are all kept, and the result
            // also carries the parse error.
            Core.BL.Managers.AuthorizationManager.accountInfo = accountInfo;
          }

          Core.BL.Managers.SettingsManager.UpdateGeneralSettings(SettingsManager.ParseUserSettings(e.Reply));
        }
        else if (e.Reply != null)
        {
          // On an error reply, only the user id is recovered. It must be a string and is parsed to
          // Int64, so "12345" becomes 12345.
          if (BaseParser.HasOptionalAttribute(e.Reply, Res.AI_JSON_USERID, typeof(string), Res.A_RENEW_TOKEN))
          {
            accountInfo = new AccountInfo { Id = Int64.Parse(Convert.ToString(e.Reply[Res.AI_JSON_USERID])) };
          }
        }
      }
      catch (Exception ex)
      {
        Logging.Error(ex.Message);

        e.Error = new CallError(CallError.ErrorTypes.Parse,
          (long)CallError.SpecificErrorCode.RESPONSE_PARSING_ERROR, e.Url, ex.Message, null, null);
      }

      return new GetTokenCompletedEventArgs(authToken, accountInfo, e.Error);
    }

    /// <summary>
    /// Reads both the token and the account info from the top level of the same reply.
    /// </summary>
    RenewTokenWithInfoCompletedEventArgs ParseRenewTokenWithInfo(ApiCallCompletedEventArgs e)
    {
      AuthToken authToken = null;
      AccountInfo accountInfo = null;

      try
      {
        if (e.Error == null)
        {
          authToken = ParseToken(e.Reply);

          // If this throws after the token was read, the result keeps the token with a null
          // account info and the parse error.
          accountInfo = ParseAccountInfoDetailed(e.Reply, Res.A_RENEW_TOKEN);
        }
      }
      catch (Exception ex)
      {
        Logging.Error(ex.Message);

        e.Error = new CallError(CallError.ErrorTypes.Parse,
          (long)CallError.SpecificErrorCode.RESPONSE_PARSING_ERROR, e.Url, ex.Message, null, null);
      }

      return new RenewTokenWithInfoCompletedEventArgs(authToken, accountInfo, e.Error);
    }

    GetAccountInfoCompletedEventArgs ParseGetAccountInfoDetailed(ApiCallCompletedEventArgs e)
    {
      AccountInfo accountInfo = null;

      try
      {
        if (e.Error == null)
        {
          accountInfo = ParseAccountInfoDetailed(e.Reply, Res.A_RENEW_TOKEN);
        }
      }
      catch (Exception ex)
      {
        Logging.Error(ex.Message);

        // Ensures a result that carries a parse error never also carries account info.
        accountInfo = null;

        e.Error = new CallError(CallError.ErrorTypes.Parse,
          (long)CallError.SpecificErrorCode.RESPONSE_PARSING_ERROR, e.Url, ex.Message, null, null);
      }

      return new GetAccountInfoCompletedEventArgs(accountInfo, e.Error);
    }

    /// <summary>
    /// Awaits the renew call and returns only the parsed token.
    /// </summary>
    public async static Task<RenewTokenCompletedEventArgs> RenewTokenTaskAsync(CancellationToken token, string sOldToken)
    {
      ApiCallCompletedEventArgs e = await _me._as.RenewTokenTask(token, sOldToken);
      return _me.ParseRenewToken(e);
    }

    public async static Task<RenewTokenWithInfoCompletedEventArgs> RenewTokenWithInfoTaskAsync(CancellationToken token, string sOldToken, string LangIso3)
    {
      ApiCallCompletedEventArgs e = await _me._as.RenewTokenWithInfoTaskAsync(token, sOldToken, LangIso3);
      return _me.ParseRenewTokenWithInfo(e);
    }

    /// <summary>
    /// `forced` is passed through to the call source unchanged; this method does not read it
    /// itself.
    /// </summary>
    public async static Task<GetAccountInfoCompletedEventArgs> GetAccountInfoTaskAsync(CancellationToken token, string sOldToken, string LangIso3, bool forced = false)
    {
      ApiCallCompletedEventArgs e = await _me._as.GetAccountInfoTask(token, sOldToken, LangIso3, forced);
      return _me.ParseGetAccountInfoDetailed(e);
    }

    /// <summary>
    /// Reads the token code and its lifetime in seconds. The error text is always null here.
    /// </summary>
    AuthToken ParseToken(object node)
    {
      DateTime timestamp;
      string sError;

      BaseParser.CheckAttribute(node, Res.AT_JSON_CODE, typeof(string), Res.A_RENEW_TOKEN);

      BaseParser.CheckAttribute(node, Res.AT_JSON_EXPIRES, typeof(double), Res.A_RENEW_TOKEN);

      sError = null;

      // Expiry is local time plus the lifetime at the moment of parsing. For example, 3600 gives
      // one hour after the reply is parsed, not after it was sent.
      timestamp = DateTime.Now.AddSeconds(Convert.ToDouble((node as Dictionary<string, object>)[Res.AT_JSON_EXPIRES]));

      return (new AuthToken(Convert.ToString((node as Dictionary<string, object>)[Res.AT_JSON_CODE]), timestamp, sError));
    }
  }
}
