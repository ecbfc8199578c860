/*
 * Runs each authorization and account server call of AuthorizationManager inside Task.Run, so the
 * blocking request, response analysis and cache writes happen off the caller's thread and come
 * back as a completed-event-args object. Most methods share one path: send the request, and treat
 * HasInterner, NoInternet, RequestFailed and YposRequestFailed as connection failures. Otherwise
 * they analyse the response and wrap its error text in an Exception, and exceptions become
 * RequestFailed args instead of being thrown. Token methods also update shared BLHolder state and
 * cached responses. The account-details methods retry up to four times, and the menu methods retry
 * or fall back to cached HTML.
 */
using BelteTra.Mobile.Core.BL.Responces;
using BelteTra.Mobile.Core.Data.API.Authorization;
using BelteTra.Mobile.Core.Data.API.Common;
using BelteTra.Mobile.Core.Data.Cache;
using BelteTra.Mobile.Core.Data.SQL.Responces;
using BelteTra.Mobile.Core.Data.SQL.Tables;
using BelteTra.Mobile.Core.Tools;
using BelteTra.Mobile.CoreTools;
using BelteTra.Mobile.Droid;
using fastJSON;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public static partial class AuthorizationManager
    {
        #region RenewTokenWithInfo
        /// <summary>
        /// Renews the token-with-info without an explicit old token. On Success it caches the raw
        /// response in CachedDataForIOS and sets registered mode, and any other analysed result
        /// clears registered mode. Unlike the overload taking sOldAuthToken, this one returns the
        /// parsed sid and BLHolder's external token to the caller.
        /// </summary>
        public async static Task<RenewTokenWithInfoCompletedEventArgs> RenewTokenWithInfoTaskAsync(CancellationToken token, string LangIso3)
        {
            // The await resumes only after the lambda returns. Every branch inside, including the
            // catch, assigns completedArgs, so callers receive an args object rather than an
            // exception from the request path.
            return await Task.Run(() =>
            {
                // Declared without a value; the success branch, the connection-failure branch and
                // the catch each assign it before the return below.
                RenewTokenWithInfoCompletedEventArgs completedArgs;
                try
                {
                    // Cold-start markers (1) and (2) bracket the request and analysis; the numbers
                    // tell them apart from the other overload, which logs (3) and (4).
                    Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenWithInfoTaskAsync(1)");

                    bool res;
                    string error;
                    RenewTokenWithInfoResult result;
                    // Receives the auth token parsed from the response and is returned to the
                    // caller as sAuthToken.
                    string sid;

                    string sRenewAuthTokenWithInfoResponces = null;
                    // Any result code other than the four connection failures checked next counts
                    // as a received response and is analysed.
                    ExecuteRequestResult executeResult = AuthorizationAPI.RenewTokenWithInfoRequest(token, 5, out sRenewAuthTokenWithInfoResponces);
                    // Example: NoInternet skips analysis and yields IsError with empty tokens,
                    // while a response that analyses to an error still sets Result from the
                    // analysis and clears registered mode.
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                        executeResult != ExecuteRequestResult.NoInternet &&
                        executeResult != ExecuteRequestResult.RequestFailed &&
                        executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = AuthorizationAPI.AnalyseRenewTokenWithInfoResponce(sRenewAuthTokenWithInfoResponces, out error, out result, out sid);

                        //При положительном результате сохраняем копию куки в БЛ для проверки в дальнейшем, если таковая пришла в ответе
                        if (result == RenewTokenWithInfoResult.Success)
                        {
                            //Сохраняем загруженную информацию в кеш
                            CachedDataForIOS.SaveAuthTokenWithInfo(sRenewAuthTokenWithInfoResponces);

                            //Сохраняем флаг, что зарегистрированный пользователь
                            BLHolder.setRegisterMode(true);
                        }
                        else
                        {
                            //Сохраняем флаг, что НЕ зарегистрированный пользователь
                            BLHolder.setRegisterMode(false);
                        }

                        //Создаем ответ для вызывающего
                        completedArgs = new RenewTokenWithInfoCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            Result = result,
                            executeRequestResult = executeResult,
                            sAuthToken = sid,
                            SExternalToken = BLHolder.GetExternalToken()
                        };
                    }
                    else
                    {
                        // On a connection failure no analysis runs and BLHolder's registered mode
                        // is left as it was, unlike an analysed non-success response, which clears
                        // it.
                        completedArgs = new RenewTokenWithInfoCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t obtain authorization cookies"),
                            Result = RenewTokenWithInfoResult.IsError,
                            executeRequestResult = executeResult,
                            sAuthToken = string.Empty,
                            SExternalToken = string.Empty
                        };
                    }

                    // Reached only when nothing threw, so an exception skips the (2) marker.
                    Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenWithInfoTaskAsync(2)");
                }
                catch (Exception)
                {
                    // Cancelled is reported false here even if the token was cancelled, and
                    // whatever was thrown is replaced by the fixed message with RequestFailed.
                    completedArgs = new RenewTokenWithInfoCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t obtain authorization cookies"),
                        Result = RenewTokenWithInfoResult.IsError,
                        executeRequestResult = ExecuteRequestResult.RequestFailed,
                        sAuthToken = string.Empty,
                        SExternalToken = string.Empty
                    };
                }
                return completedArgs;
            });
        }

        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу обновления информации авторизации <see cref="RenewTokenWithInfoTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<RenewTokenWithInfoCompletedEventArgs> RenewTokenWithInfoTaskAsync(CancellationToken token, string sOldAuthToken, string LangIso3)
        {
            // Follows the overload without sOldAuthToken, but passes the old token to the request
            // and never changes BLHolder's registered mode. It also leaves sAuthToken and
            // SExternalToken unset in every result it returns.
            return await Task.Run(() =>
            {
                RenewTokenWithInfoCompletedEventArgs completedArgs;
                try
                {
                    Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenWithInfoTaskAsync(3)");

                    bool res;
                    string error;
                    RenewTokenWithInfoResult result;
                    string sid;

                    string sRenewAuthTokenWithInfoResponces = null;
                    // sOldAuthToken is handed straight to the request layer; it is not checked for
                    // null or empty here.
                    ExecuteRequestResult executeResult = AuthorizationAPI.RenewTokenWithInfoRequest(token, 5, sOldAuthToken, out sRenewAuthTokenWithInfoResponces);
                    // When a response arrives, the cache is always written: the raw response on
                    // Success, otherwise an empty string. A failed renewal therefore overwrites
                    // earlier cached token info, while a connection failure leaves the cache as it
                    // was.
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                        executeResult != ExecuteRequestResult.NoInternet &&
                        executeResult != ExecuteRequestResult.RequestFailed &&
                        executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = AuthorizationAPI.AnalyseRenewTokenWithInfoResponce(sRenewAuthTokenWithInfoResponces, out error, out result, out sid);

                        //При положительном результате сохраняем копию куки в БЛ для проверки в дальнейшем, если таковая пришла в ответе
                        if (result == RenewTokenWithInfoResult.Success)
                        {
                            //Сохраняем загруженную информацию в кеш
                            CachedDataForIOS.SaveAuthTokenWithInfo(sRenewAuthTokenWithInfoResponces);
                        }
                        else
                            CachedDataForIOS.SaveAuthTokenWithInfo("");

                        //Создаем ответ для вызывающего
                        completedArgs = new RenewTokenWithInfoCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            Result = result,
                            executeRequestResult = executeResult
                        };
                    }
                    else
                    {
                        completedArgs = new RenewTokenWithInfoCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t obtain authorization cookies"),
                            Result = RenewTokenWithInfoResult.IsError,
                            executeRequestResult = executeResult
                        };
                    }

                    // Markers (3) and (4) are skipped together with the success path when an
                    // exception is thrown; the catch writes no marker.
                    Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenWithInfoTaskAsync(4)");
                }
                catch (Exception)
                {
                    // Any exception, including one from the cache write, ends here with Cancelled
                    // false and RequestFailed.
                    completedArgs = new RenewTokenWithInfoCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t obtain authorization cookies"),
                        Result = RenewTokenWithInfoResult.IsError,
                        executeRequestResult = ExecuteRequestResult.RequestFailed
                    };
                }
                return completedArgs;
            });
        }
        #endregion

        #region Task GetToken
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения информации авторизации <see cref="GetTokenTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        /// <param name="login">Логин пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <param name="deviceId">данные девайса</param>
        /// <param name="lastShowAuthFrameCode">Код причины последнего показа формы ввода кредов для уведомление iOS - 0 - нет причины, 1 - регистрируемся, 2 - ошибка операции</param>
        public async static Task<GetTokenCompletedEventArgs> GetTokenTaskAsync(CancellationToken token, string login, string password, string deviceId, int lastShowAuthFrameCode = 0)
        {
            //Запускаем работу токена в отдельном потоке
            return await Task.Run(() =>
            {
                // Logged before the try, so marker (1) is written even when the request throws;
                // marker (2) below is written after every outcome.
                Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.GetTokenTaskAsync(1)");

                GetTokenCompletedEventArgs completedArgs;
                //Запускаем Request к серверу
                try
                {
                    bool res;
                    string error;
                    GetTokenResult result;
                    string sid;

                    //Получаем информацию с сервера
                    string sTokenResponces = null;
                    // Login, password and deviceId are passed through unchecked; empty values
                    // still reach the server, and the outcome is decided by the analysed result.
                    ExecuteRequestResult executeResult = PostTokenRequest(token, 5, login, password, deviceId, out sTokenResponces);
                    // Every outcome clears the skip-registration flag: success, wrong credentials
                    // or error, any other analysed result, connection failure and exception alike.
                    // Any login attempt thus resets the user's earlier choice to continue without
                    // registering.
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                        executeResult != ExecuteRequestResult.NoInternet &&
                        executeResult != ExecuteRequestResult.RequestFailed &&
                        executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = AnalyseGetTokenResponce(sTokenResponces, out error, out result, out sid);

                        //При положительном результате сохраняем копию куки в БЛ для проверки в дальнейшем, если таковая пришла в ответе
                        if (result == GetTokenResult.Success)
                        {
                            //Сохраняем загруженную информацию в кеш
                            GetCachedCookies.SaveTokenResponce(sTokenResponces);

                            //Сбрасываем флаг, что пользователь НАЖАЛ на продолжение без регистрации
                            BLHolder.ClearFlagThatUserToldJustMoveLobby();

                            //Сохраняем флаг, что зарегистрированный пользователь
                            BLHolder.setRegisterMode(true);

                            // On success the caller's frame code is stored unchanged;
                            // lastShowAuthFrameCode defaults to 0 when the caller omits it.
                            BLHolder.SetLastShowAuthFrameCode(lastShowAuthFrameCode);

                            // The FsToken timer is armed only when no deviceId was given or it
                            // matches this device's unique ID, so a login made with another
                            // device's ID stores the token but starts no timer. The IsNullOrEmpty
                            // test also keeps Equals from being called on a null deviceId.
                            if (string.IsNullOrEmpty(deviceId) || deviceId.Equals(BLHolder.GetDeviceUniqueID()))
                            {
                                //Таймер на 10 сек , запуск FsToken
                                BLHolder.SetOneStartFsTokenTimer(10 * 1000, null);
                            }
                        }
                        else if (result == GetTokenResult.UnCorrectLoginPassword ||
                                    result == GetTokenResult.IsError)
                        {
                            //Сбрасываем флаг, что пользователь НАЖАЛ на продолжение без регистрации
                            BLHolder.ClearFlagThatUserToldJustMoveLobby();

                            //Сохраняем флаг, что НЕ зарегистрированный пользователь
                            BLHolder.setRegisterMode(false);

                            // Per the parameter doc, 1 means registering and 2 means operation
                            // error, so a failed login during registration is recorded as 2.
                            // Example: lastShowAuthFrameCode 1 with UnCorrectLoginPassword stores
                            // 2, while 0 stays 0 and 2 stays 2.
                            BLHolder.SetLastShowAuthFrameCode(lastShowAuthFrameCode == 1 ? 2 : lastShowAuthFrameCode);

                            // Clearing the one-start FsToken timer here and in the next branch
                            // pairs with arming it on success, so only a successful login leaves
                            // it set.
                            BLHolder.ClearOneStartFsTokenTimer();
                        }
                        else
                        {
                            //Сбрасываем флаг, что пользователь НАЖАЛ на продолжение без регистрации
                            BLHolder.ClearFlagThatUserToldJustMoveLobby();

                            //Сохраняем флаг, что НЕ зарегистрированный пользователь
                            BLHolder.setRegisterMode(false);

                            // Any other analysed result also clears registered mode and the timer.
                            // Unlike wrong credentials or IsError, it stores no frame code, so the
                            // last stored code remains.
                            BLHolder.ClearOneStartFsTokenTimer();
                        }

                        //Создаем ответ для вызывающего
                        completedArgs = new GetTokenCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            Result = result,
                            executeRequestResult = executeResult,
                            sAuthToken = sid
                        };
                    }
                    else
                    {
                        //Сбрасываем флаг, что пользователь НАЖАЛ на продолжение без регистрации
                        BLHolder.ClearFlagThatUserToldJustMoveLobby();

                        //Сохраняем флаг, что НЕ зарегистрированный пользователь
                        BLHolder.setRegisterMode(false);

                        // On a connection failure registered mode is cleared, but neither the
                        // frame code nor the FsToken timer is changed.
                        completedArgs = new GetTokenCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t obtain authorization cookies"),
                            Result = GetTokenResult.IsError,
                            executeRequestResult = executeResult,
                            sAuthToken = string.Empty
                        };
                    }
                }
                catch (Exception)
                {
                    //Сбрасываем флаг, что пользователь НАЖАЛ на продолжение без регистрации
                    BLHolder.ClearFlagThatUserToldJustMoveLobby();

                    // The catch itself only clears the skip-registration flag, so registered mode,
                    // frame code and timer stay as they were when the exception was thrown. Unlike
                    // the renew methods, Cancelled here reflects the token.
                    completedArgs = new GetTokenCompletedEventArgs
                    {
                        Cancelled = token.IsCancellationRequested,
                        Error = new Exception("Can`t obtain authorization cookies"),
                        Result = GetTokenResult.IsError,
                        executeRequestResult = ExecuteRequestResult.RequestFailed,
                        sAuthToken = string.Empty
                    };
                }

                Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.GetTokenTaskAsync(2)");

                return completedArgs;
            });
        }
        #endregion

        #region Task GetAccountInfo
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения информации аккаунта <see cref="GetAccountInfoTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<GetAccountInfoCompletedEventArgs> GetAccountInfoTaskAsync(CancellationToken token, string LangIso3, bool forced = false)
        {
            // Loads account info in one attempt with no retry. Besides returning the parsed
            // AccountInfo, it raises a live-chat favourite or not-favourite event through
            // BLHolder.
            return await Task.Run(() =>
            {
                GetAccountInfoCompletedEventArgs completedArgs = null;
                try
                {
                    bool res;
                    string error;
                    AccountInfo result;
                    string sid;

                    //Получаем информацию с сервера
                    string sInfoResponces = null;
                    // A connection failure here is final for this call and returns Result null
                    // with the request's code.
                    ExecuteRequestResult executeResult = GetInfoRequest(token, LangIso3, out sInfoResponces);
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                            executeResult != ExecuteRequestResult.NoInternet &&
                            executeResult != ExecuteRequestResult.RequestFailed &&
                            executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = AnalyseGetInfoResponce(sInfoResponces, out error, out result, out sid);

                        // The event is sent only when a result was parsed, and then only when
                        // forced is set or the stored favourite flag differs from the new value.
                        // Example: stored "0" and server "1" sends the favourite event; stored "1"
                        // and server "1" sends nothing unless forced.
                        if (result != null && (forced || BLHolder.GetHelpDeskUserFavouriteFlagState() != result.LiveChatUserIsFavourite))
                        {
                            // Only the exact text "0" means not favourite; any other value,
                            // including null or an empty string, sends the favourite event.
                            if (result.LiveChatUserIsFavourite != "0")
                                BLHolder.SendLiveChatFavouriteEvent();
                            else
                                BLHolder.SendLiveChatNotFavouriteEvent();
                        }

                        //Создаем ответ для вызывающего
                        completedArgs = new GetAccountInfoCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            Result = result,
                            executeRequestResult = executeResult
                        };
                    }
                    else
                        completedArgs = new GetAccountInfoCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t account info"),
                            Result = null,
                            executeRequestResult = executeResult
                        };
                }
                catch (Exception ex)
                {
                    // Unlike most methods here, the caught exception itself is returned as Error,
                    // so its message reaches the caller.
                    completedArgs = new GetAccountInfoCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = ex,
                        Result = null,
                        executeRequestResult = ExecuteRequestResult.RequestFailed
                    };
                }
                return completedArgs;
            });
        }
        #endregion

        #region Task GetAccountDetails
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения информации о деталях аккаунта <see cref="GetAccountDetailsTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<GetAccountDetailsCompletedEventArgs> GetAccountDetailsTaskAsync(CancellationToken token, string LangIso3)
        {
            //Счетчик ошибок запроса деталей аккаунта
            int iRequestCounter = 0;
            // Allows up to four attempts. The lambda below captures iRequestCounter and advances
            // it through RequestCounter = iRequestCounter++ on every return path, so each attempt
            // raises it by one. The loop covers attempts 0 to 3, and a result's RequestCounter
            // holds the zero-based index of its attempt.
            int requestRepeats = 4;

            //Запускаем цикл запросов деталей аккаунта
            while (iRequestCounter < requestRepeats)
            {
                //Запускаем работу в отдельном потоке
                GetAccountDetailsCompletedEventArgs completedArgs = await Task.Run(() =>
               {
                   try
                   {
                       bool res;
                       string error;

                       //Получаем Ypos Коды с сервера
                       string sResponces = null;
                       // Docs (Ypos) codes are fetched first; if that request fails to connect,
                       // the details request is not sent and this attempt fails with the Ypos
                       // message.
                       ExecuteRequestResult executeResult = GetDocsYposRequest(token, LangIso3, out sResponces);
                       // Codes other than the four connection failures go on to the details
                       // request, but the loop below accepts only Success or Comleted, so any
                       // other code leads to another attempt.
                       if (executeResult != ExecuteRequestResult.HasInterner &&
                               executeResult != ExecuteRequestResult.NoInternet &&
                               executeResult != ExecuteRequestResult.RequestFailed &&
                               executeResult != ExecuteRequestResult.YposRequestFailed)
                       {
                           //Получаем детали аккаунта с сервера
                           string sDetailsResponces = null;
                           // executeResult is overwritten by the details request, so the returned
                           // code reflects only this second call.
                           executeResult = GetAccountDetailsRequest(token, out sDetailsResponces);

                           if (executeResult != ExecuteRequestResult.HasInterner &&
                               executeResult != ExecuteRequestResult.NoInternet &&
                               executeResult != ExecuteRequestResult.RequestFailed &&
                               executeResult != ExecuteRequestResult.YposRequestFailed)
                           {
                               //Десериализуем информацию
                               JSONParameters param = new JSONParameters();
                               // fastJSON extensions are turned off, so the plain server JSON is
                               // mapped onto the requested type without type metadata.
                               param.UseExtensions = false;

                               AccountDetails _accountDetails =
                                   JSON.ToObject<AccountDetails>(sDetailsResponces, param);

                               //Получаем Ypos Коды
                               JSONParameters param_ypos = new JSONParameters();
                               param_ypos.UseExtensions = false;
                               AccountDetailsDocsDetails _AccountDetailsDocsDetails =
                                   JSON.ToObject<AccountDetailsDocsDetails>(sResponces, param_ypos);

                               // Attaches the docs codes to the deserialized details. If either
                               // JSON fails to parse, or the details object comes back null, the
                               // exception goes to the catch and the attempt counts as failed.
                               _accountDetails.Docs_Details = _AccountDetailsDocsDetails;

                               // The analysis supplies only the error text; the Result returned is
                               // the object deserialized above, whatever the analysis found.
                               res = AnalyseGetAccountDetailsResponce(sDetailsResponces, out error);

                               // Publishes the merged details to the class-level accountDetails
                               // before caching, so they are visible even if this attempt's error
                               // text makes the loop retry. Only the details JSON is cached, not
                               // the docs codes.
                               accountDetails = _accountDetails;

                               //Сохраняем загруженную информацию в кеш
                               CachedDataForIOS.SaveAccountDetails(sDetailsResponces);

                               //Создаем ответ для вызывающего
                               GetAccountDetailsCompletedEventArgs result =
                                   new GetAccountDetailsCompletedEventArgs
                                   {
                                       Cancelled = token.IsCancellationRequested,
                                       Error = new Exception(error),
                                       Result = _accountDetails,
                                       executeRequestResult = executeResult,
                                       RequestCounter = iRequestCounter++
                                   };

                               return result;
                           }
                           else
                           {
                               // The details request failed to connect after the docs codes
                               // arrived, so Result is null and the loop tries again while
                               // attempts remain.
                               return new GetAccountDetailsCompletedEventArgs
                               {
                                   Cancelled = token.IsCancellationRequested,
                                   Error = new Exception("Can`t obtain account details"),
                                   Result = null,
                                   executeRequestResult = executeResult,
                                   RequestCounter = iRequestCounter++
                               };
                           }
                       }
                       else
                           return new GetAccountDetailsCompletedEventArgs
                           {
                               Cancelled = token.IsCancellationRequested,
                               Error = new Exception("Can`t obtain account Ypos Codes"),
                               Result = null,
                               executeRequestResult = executeResult,
                               RequestCounter = iRequestCounter++
                           };

                   }
                   catch (Exception)
                   {
                       // Any exception, including a parse failure, reports Cancelled false and
                       // RequestFailed, which the loop treats as a failed attempt.
                       return new GetAccountDetailsCompletedEventArgs
                       {
                           Cancelled = false,
                           Error = new Exception("Can`t send account details"),
                           Result = null,
                           executeRequestResult = ExecuteRequestResult.RequestFailed,
                           RequestCounter = iRequestCounter++
                       };
                   }
               });

                //Если запрос успешно завершен, отдаем результат
                if (!completedArgs.Cancelled &&
                    (completedArgs.Error == null || string.IsNullOrEmpty(completedArgs.Error.Message)) &&
                    (completedArgs.executeRequestResult == ExecuteRequestResult.Success ||
                    completedArgs.executeRequestResult == ExecuteRequestResult.Comleted))
                    return completedArgs;
            }

            // Reached after four attempts that each failed the test above: not cancelled, empty
            // error message, and a Success or Comleted code. The code reported is Cancelled
            // whatever the real failures were, and RequestCounter is 4. A cancelled token does not
            // end the loop early; each attempt still runs, and its Cancelled flag keeps it from
            // being accepted.
            return new GetAccountDetailsCompletedEventArgs
            {
                Cancelled = token.IsCancellationRequested,
                Error = new Exception("Can`t obtain account details"),
                Result = null,
                executeRequestResult = ExecuteRequestResult.Cancelled,
                RequestCounter = requestRepeats
            };
        }
        #endregion

        #region Task GetAdditionalMenuContent
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения дополнительного контента меню <see cref="GetAdditionalMenuContent"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<GetAdditionalMenuContentCompletedEventArgs> GetAdditionalMenuContentTaskAsync(CancellationToken token, string langIso3)
        {
            // Runs up to five attempts inside one background task, one after another with no delay
            // between them.
            return await Task.Run(() =>
            {
                int countTry = 0, countTryMax = 5;
                bool bResult = false;

                // Overwritten by each attempt, so the value returned is always from the latest
                // attempt.
                GetAdditionalMenuContentCompletedEventArgs retComplete = null;

                // Only connection failures and exceptions lead to another try. Example:
                // NoInternet, NoInternet, Success ends after three attempts and returns the third
                // result.
                while (countTry < countTryMax && !bResult)
                {
                    try
                    {
                        string sResult = string.Empty;

                        bool res;
                        string error;

                        //Получаем информацию с сервера
                        ExecuteRequestResult executeResult = GetAdditionalMenuContentRequest(token, langIso3, out sResult);
                        if (executeResult != ExecuteRequestResult.HasInterner &&
                            executeResult != ExecuteRequestResult.NoInternet &&
                            executeResult != ExecuteRequestResult.RequestFailed &&
                            executeResult != ExecuteRequestResult.YposRequestFailed)
                        {
                            //Анализируем ответ сервера
                            res = AnalyseGetAdditionalMenuContentResponce(sResult, out error);

                            // The raw response is cached per language as soon as it arrives,
                            // regardless of what the analysis reported.
                            CachedDataForIOS.SaveAdditionalMenuContent(sResult, langIso3);

                            //Создаем ответ для вызывающего
                            retComplete = new GetAdditionalMenuContentCompletedEventArgs
                            {
                                Cancelled = token.IsCancellationRequested,
                                Error = new Exception(error),
                                Result = sResult,
                                executeRequestResult = executeResult
                            };

                            // Ends the loop even when the analysed error text is not empty.
                            bResult = true;
                        }
                        else
                            retComplete = new GetAdditionalMenuContentCompletedEventArgs
                            {
                                Cancelled = token.IsCancellationRequested,
                                Error = new Exception("Can`t load additional menu content"),
                                Result = null,
                                executeRequestResult = executeResult
                            };

                    }
                    catch (Exception ex)
                    {
                        // The caught exception is returned as Error if this was the last attempt;
                        // otherwise the loop goes on to the next try.
                        retComplete = new GetAdditionalMenuContentCompletedEventArgs
                        {
                            Cancelled = false,
                            Error = ex,
                            Result = null,
                            executeRequestResult = ExecuteRequestResult.RequestFailed
                        };
                    }

                    // Incremented after each attempt, success or not; with countTryMax at 5, the
                    // fifth attempt is the last.
                    countTry++;
                }

                // After five failed attempts, these are the args from the fifth try, carrying its
                // code and error.
                return retComplete;
            });
        }

        #endregion

        #region Task GetAdditionalMenuPage
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения страницы дополнительного контента меню после клика по элементу <see cref="GetAdditionalMenuPageTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        /// <param name="param">параметры страницы</param>
        public async static Task<GetAdditionalMenuPageCompletedEventArgs> GetAdditionaMenuPageTaskAsync(CancellationToken token, string param, string langIso3)
        {
            return await Task.Run(() =>
            {
                try
                {
                    bool res;
                    // On a connection failure the cached HTML for this param replaces sResult, and
                    // with no cached entry the result becomes CacheAdditionalMenuPageContent so the
                    // caller gets a failure instead of the placeholder text.
                    string error;

                    //Получаем информацию с сервера
                    string sResult = null;
                    // YposRequestFailed is not among the codes that trigger the cache fallback
                    // below, so it goes straight to the failure result.
                    ExecuteRequestResult executeResult = GetAdditionalMenuPageRequest(token, param, langIso3, out sResult);
                    // The fallback is tried on a connection failure whatever the response body is.
                    if (executeResult == ExecuteRequestResult.HasInterner || executeResult == ExecuteRequestResult.NoInternet || executeResult == ExecuteRequestResult.RequestFailed)
                    {
                        // The cache is keyed only by the param string that was sent to the server;
                        // langIso3 is not part of the lookup.
                        if (CachedDataForIOS.HasAdditionalMenuPageValue(param))
                        {
                            sResult = CachedDataForIOS.GetAdditionalMenuPageHTMLValue(param);
                            // With the cached HTML marked Success, the returned args carry nothing
                            // that tells a cached page from a live response.
                            executeResult = ExecuteRequestResult.Success;
                        }
                        else
                        {
                            executeResult = ExecuteRequestResult.CacheAdditionalMenuPageContent;
                            sResult = ConstantsCore.sNoCachedContent;
                        }
                    }

                    // A cached page read above is marked Success, so it reaches the caller; only a
                    // result outside these five codes reaches the caller with its text.
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                        executeResult != ExecuteRequestResult.NoInternet &&
                        executeResult != ExecuteRequestResult.RequestFailed &&
                        executeResult != ExecuteRequestResult.YposRequestFailed &&
                        executeResult != ExecuteRequestResult.CacheAdditionalMenuPageContent)
                    {
                        //Создаем ответ для вызывающего
                        GetAdditionalMenuPageCompletedEventArgs result =
                            new GetAdditionalMenuPageCompletedEventArgs
                            {
                                Cancelled = token.IsCancellationRequested,
                                Error = new Exception(string.Empty),
                                Result = sResult,
                                executeRequestResult = executeResult
                            };

                        // Error holds an empty message, the form the retry loops in this file
                        // accept as no error.
                        return result;
                    }
                    else
                        return new GetAdditionalMenuPageCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t obtain page additional details"),
                            Result = null,
                            executeRequestResult = executeResult
                        };

                }
                catch (Exception ex)
                {
                    // Exceptions from the cache reads land here too and are returned as Error.
                    return new GetAdditionalMenuPageCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = ex,
                        Result = null,
                        executeRequestResult = ExecuteRequestResult.RequestFailed
                    };
                }
            });
        }
        #endregion

        #region Task RenewToken
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу обновления информации авторизации <see cref="RenewTokenTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<RenewTokenCompletedEventArgs> RenewTokenTaskAsync(CancellationToken token)
        {
            // Marker (1) is logged on the calling thread before the work is queued and (2) on the
            // pool thread once it starts, so the two fall on either side of the hand-off to
            // Task.Run.
            Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenTaskAsync(1)");

            return await Task.Run(() =>
            {
                Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenTaskAsync(2)");

                RenewTokenCompletedEventArgs completedArgs;
                try
                {
                    bool res;
                    string error;
                    RenewTokenResult result;
                    string sid;

                    string sRenewAuthTokenResponces = null;
                    // Renews without an explicit old token. On Success only the raw response is
                    // cached in GetCachedCookies, and this method changes no BLHolder state.
                    ExecuteRequestResult executeResult = RenewAuthTokenRequest(token, 5, out sRenewAuthTokenResponces);
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                        executeResult != ExecuteRequestResult.NoInternet &&
                        executeResult != ExecuteRequestResult.RequestFailed &&
                        executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = AnalyseRenewAuthTokenResponce(sRenewAuthTokenResponces, out error, out result, out sid);

                        //При положительном результате сохраняем копию куки в БЛ для проверки в дальнейшем, если таковая пришла в ответе
                        if (result == RenewTokenResult.Success)
                        {
                            //Сохраняем загруженную информацию в кеш
                            GetCachedCookies.SaveAuthToken(sRenewAuthTokenResponces);
                        }
                        //При негативном результате - теряем персональные данные из кеша (автоматом)

                        //Создаем ответ для вызывающего
                        completedArgs = new RenewTokenCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            Result = result,
                            executeRequestResult = executeResult,
                            sAuthToken = sid
                        };
                    }
                    else
                    {
                        // A connection failure leaves GetCachedCookies untouched and returns an
                        // empty sAuthToken.
                        completedArgs = new RenewTokenCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t obtain authorization cookies"),
                            Result = RenewTokenResult.IsError,
                            executeRequestResult = executeResult,
                            sAuthToken = string.Empty
                        };
                    }
                }
                catch (Exception)
                {
                    // Cancelled is reported false and the thrown exception is replaced by the
                    // fixed message, as in the other renew methods.
                    completedArgs = new RenewTokenCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t obtain authorization cookies"),
                        Result = RenewTokenResult.IsError,
                        executeRequestResult = ExecuteRequestResult.RequestFailed,
                        sAuthToken = string.Empty
                    };
                }

                Core.BL.Managers.Tools.LogManager.BLSColdStart("AuthorizationManager.RenewTokenTaskAsync(3)");

                return completedArgs;
            });
        }

        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу обновления информации авторизации <see cref="RenewTokenTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<RenewTokenCompletedEventArgs> RenewTokenTaskAsync(CancellationToken token, string sOldAuthToken)
        {
            // Works like the overload without sOldAuthToken, except that the old token is sent
            // with the request and no cold-start markers are written.
            return await Task.Run(() =>
            {
                RenewTokenCompletedEventArgs completedArgs;
                try
                {
                    bool res;
                    string error;
                    RenewTokenResult result;
                    string sid;

                    string sRenewAuthTokenResponces = null;
                    ExecuteRequestResult executeResult = RenewAuthTokenRequest(token, 5, sOldAuthToken, out sRenewAuthTokenResponces);
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                        executeResult != ExecuteRequestResult.NoInternet &&
                        executeResult != ExecuteRequestResult.RequestFailed &&
                        executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = AnalyseRenewAuthTokenResponce(sRenewAuthTokenResponces, out error, out result, out sid);

                        //При положительном результате сохраняем копию куки в БЛ для проверки в дальнейшем, если таковая пришла в ответе
                        if (result == RenewTokenResult.Success)
                        {
                            //Сохраняем загруженную информацию в кеш
                            GetCachedCookies.SaveAuthToken(sRenewAuthTokenResponces);
                        }

                        //При негативном результате - теряем персональные данные из кеша (автоматом)

                        //Создаем ответ для вызывающего
                        completedArgs = new RenewTokenCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            Result = result,
                            executeRequestResult = executeResult,
                            sAuthToken = sid
                        };
                    }
                    else
                    {
                        completedArgs = new RenewTokenCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t obtain authorization cookies"),
                            Result = RenewTokenResult.IsError,
                            executeRequestResult = executeResult,
                            sAuthToken = string.Empty
                        };
                    }
                }
                catch (Exception)
                {
                    completedArgs = new RenewTokenCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t obtain authorization cookies"),
                        Result = RenewTokenResult.IsError,
                        executeRequestResult = ExecuteRequestResult.RequestFailed,
                        sAuthToken = string.Empty
                    };
                }
                return completedArgs;
            });
        }
        #endregion

        #region Task GetRegistrationForm
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу формы регистрации <see cref="GetRegistrationFormTask"/> с ожиданием
        /// </summary>
        public async static Task<PaymentSystemsManager.CommonGetFormCompletedEventArgs> GetRegistrationFormTaskAsync(long? uid, CancellationToken token)
        {
            // Hands registration form loading to PaymentSystemsManager with the same uid and
            // token. No thread, state or error handling is added here, so its result and any
            // exception it throws pass through to the caller.
            return await PaymentSystemsManager.GetFormTaskAsync(uid, token);
        }
        #endregion

        #region Task GetAccountDetails
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения информации о деталях аккаунта <see cref="GetAccountDocsDetailsTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<GetAccountDocsDetailsCompletedEventArgs> GetAccountDocsDetailsTaskAsync(CancellationToken token, string LangIso3)
        {
            // Fetches only the docs (Ypos) codes, in one attempt, deserializes them and returns
            // them without caching or touching shared state.
            return await Task.Run(() =>
            {
                try
                {
                    //Получаем Docs Codes с сервера
                    string sResponces = null;

                    ExecuteRequestResult executeResult = GetDocsYposRequest(token, LangIso3, out sResponces);
                    if (executeResult != ExecuteRequestResult.HasInterner &&
                            executeResult != ExecuteRequestResult.NoInternet &&
                            executeResult != ExecuteRequestResult.RequestFailed &&
                            executeResult != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Десериализуем информацию
                        JSONParameters param_ypos = new JSONParameters();
                        param_ypos.UseExtensions = false;
                        // A parse exception goes to the catch below and is reported as
                        // RequestFailed; a successful parse is returned with an empty error
                        // message.
                        AccountDetailsDocsDetails _AccountDetailsDocsDetails =
                            JSON.ToObject<AccountDetailsDocsDetails>(sResponces, param_ypos);

                        //Создаем ответ для вызывающего
                        GetAccountDocsDetailsCompletedEventArgs result =
                            new GetAccountDocsDetailsCompletedEventArgs
                            {
                                Cancelled = token.IsCancellationRequested,
                                Error = new Exception(string.Empty),
                                Result = _AccountDetailsDocsDetails,
                                executeRequestResult = executeResult
                            };

                        return result;
                    }
                    else
                        return new GetAccountDocsDetailsCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t account details"),
                            Result = null,
                            executeRequestResult = executeResult
                        };

                }
                catch (Exception)
                {
                    // Cancelled is reported false and the thrown exception is replaced by a fixed
                    // message.
                    return new GetAccountDocsDetailsCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t send account details"),
                        Result = null,
                        executeRequestResult = ExecuteRequestResult.RequestFailed
                    };
                }
            });
        }
        #endregion
        #region Task CheckTranslationAvailable
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу проверки доступности трансляции с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<CheckTranslationAvailableCompletedEventArgs> CheckTranslationAvailableCompletedEventArgsTaskAsync(CancellationToken token, long idTranslation, long idEvent, string LangIso3)
        {
            return await Task.Run(() =>
            {
                try
                {
                    bool res;
                    string error;

                    //Получаем информацию с сервера
                    string sResult = null;
                    // The request takes the translation id before the event id, matching this
                    // method's parameters, while the process-completed check below takes the event
                    // id first in both its signature and its request.
                    ExecuteRequestResult result = TranslationAvailableRequest(token, 5, idTranslation, idEvent, LangIso3, out sResult);
                    // The args carry no separate result value; the caller has only the analysed
                    // error text and the request code to judge availability.
                    if (result != ExecuteRequestResult.HasInterner &&
                        result != ExecuteRequestResult.NoInternet &&
                        result != ExecuteRequestResult.RequestFailed &&
                        result != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = CheckTranslationAvailableResponce(sResult, out error);

                        //Создаем ответ для вызывающего
                        return new CheckTranslationAvailableCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception(error),
                            executeRequestResult = result
                        };
                    }
                    else
                        return new CheckTranslationAvailableCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t get translation info"),
                            executeRequestResult = result
                        };
                }
                catch (Exception)
                {
                    return new CheckTranslationAvailableCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t get translation info"),
                        executeRequestResult = ExecuteRequestResult.RequestFailed
                    };
                }
            });
        }
        #endregion
        #region Task CheckTranslationProcessCompleted
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу проверки факта существования перевода <see cref="CheckTranslationProcessCompletedTaskAsync"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<CheckTranslationProcessCompletedEventArgs> CheckTranslationProcessCompletedTaskAsync(CancellationToken token, long idEvent, long idTranslation,
                                                                                                                      CheckTranslationProcessCompletedEventArgs.TranslationWatchStatus watchStatus, string key, string hash,
                                                                                                                      string LangIso3)
        {
            return await Task.Run(() =>
            {
                try
                {
                    bool res;
                    string error;

                    TranslationIsDoneResult translationIsDone;
                    string providerId;

                    //Получаем информацию с сервера
                    string sResult = null;
                    // Watch status, key and hash are passed through to the request, and the status
                    // is echoed back as originalWatchStatus so the answer carries the status it
                    // was asked with.
                    ExecuteRequestResult result = TranslationIsDoneRequest(token, 5, idEvent, idTranslation, watchStatus, key, hash, LangIso3, out sResult);
                    // On a connection failure, IsDone, providerId and originalWatchStatus are all
                    // left unset; only the exception path sets IsDone to FAILURE explicitly.
                    if (result != ExecuteRequestResult.HasInterner &&
                        result != ExecuteRequestResult.NoInternet &&
                        result != ExecuteRequestResult.RequestFailed &&
                        result != ExecuteRequestResult.YposRequestFailed)
                    {
                        //Анализируем ответ сервера
                        res = CheckTranslationProcessResponce(sResult, out error, out translationIsDone, out providerId);

                        //Создаем ответ для вызывающего
                        CheckTranslationProcessCompletedEventArgs CompletedArgs =
                            new CheckTranslationProcessCompletedEventArgs
                            {
                                Cancelled = token.IsCancellationRequested,
                                Error = new Exception(error),
                                IsDone = translationIsDone,
                                originalWatchStatus = watchStatus,
                                providerId = providerId,
                                executeRequestResult = result

                            };
                        return CompletedArgs;
                    }
                    else
                        return new CheckTranslationProcessCompletedEventArgs
                        {
                            Cancelled = token.IsCancellationRequested,
                            Error = new Exception("Can`t get translation info"),
                            executeRequestResult = result
                        };

                }
                catch (Exception)
                {
                    return new CheckTranslationProcessCompletedEventArgs
                    {
                        Cancelled = false,
                        Error = new Exception("Can`t get translation info"),
                        IsDone = TranslationIsDoneResult.FAILURE,
                        executeRequestResult = ExecuteRequestResult.RequestFailed
                    };
                }
            });
        }
        #endregion
        #region Task GetAccountDetails
        /// <summary>
        /// Метод-обертка инициализирует и запускает асинхронную задачу получения информации о деталях аккаунта <see cref="SendAccountDetailsTask"/> с ожиданием
        /// </summary>
        /// <param name="token">Токен отмены асинхронной операции</param>
        public async static Task<SendAccountDetailsCompletedEventArgs> SendAccountDetailsTaskAsync(CancellationToken token, AccountDetails accountDetails, string psw, string LangIso3)
        {
            //Счетчик ошибок запроса деталей аккаунта
            int iRequestCounter = 0;
            // Uses the same four-attempt loop as GetAccountDetailsTaskAsync. The lambda advances
            // iRequestCounter on every return path, and the loop accepts only a result that is not
            // cancelled, has an empty error message and a Success or Comleted code.
            int requestRepeats = 4;

            //Запускаем цикл запросов деталей аккаунта
            while (iRequestCounter < requestRepeats)
            {
                //Запускаем работу в отдельном потоке
                SendAccountDetailsCompletedEventArgs completedArgs = await Task.Run(() =>
               {
                   try
                   {
                       bool res;
                       string error;

                       string sDetailsResponces = null;
                       // The same accountDetails object and psw are sent on every attempt, so a
                       // retry resends identical data.
                       ExecuteRequestResult executeResult = SendAccountDetailsRequest(token, LangIso3, accountDetails, psw, out sDetailsResponces);

                       // A connection failure returns at once; otherwise the analysis sets error
                       // and control falls through to build the result.
                       if (executeResult != ExecuteRequestResult.HasInterner &&
                           executeResult != ExecuteRequestResult.NoInternet &&
                           executeResult != ExecuteRequestResult.RequestFailed &&
                           executeResult != ExecuteRequestResult.YposRequestFailed)
                           res = AnalyseSendAccountDetailsResponce(sDetailsResponces, out error);
                       else
                           return new SendAccountDetailsCompletedEventArgs
                           {
                               Cancelled = token.IsCancellationRequested,
                               Error = new Exception("Can`t send account details"),
                               executeRequestResult = executeResult,
                               RequestCounter = iRequestCounter++
                           };

                       //Создаем ответ для вызывающего
                       SendAccountDetailsCompletedEventArgs result =
                           new SendAccountDetailsCompletedEventArgs
                           {
                               Cancelled = token.IsCancellationRequested,
                               Error = new Exception(error),
                               executeRequestResult = executeResult,
                               RequestCounter = iRequestCounter++
                           };

                       return result;

                   }
                   catch (Exception)
                   {
                       // Exceptions are reported as RequestFailed with Cancelled false, which the
                       // loop treats as a failed attempt and retries while attempts remain.
                       return new SendAccountDetailsCompletedEventArgs
                       {
                           Cancelled = false,
                           Error = new Exception("Can`t send account details"),
                           executeRequestResult = ExecuteRequestResult.RequestFailed,
                           RequestCounter = iRequestCounter++
                       };
                   }
               });

                //Если запрос успешно завершен, отдаем результат
                if (!completedArgs.Cancelled &&
                    (completedArgs.Error == null || string.IsNullOrEmpty(completedArgs.Error.Message)) &&
                    (completedArgs.executeRequestResult == ExecuteRequestResult.Success ||
                    completedArgs.executeRequestResult == ExecuteRequestResult.Comleted))
                    return completedArgs;
            }

            // Reached after four rejected attempts. The code is reported as Cancelled and
            // RequestCounter as 4, whatever the attempts returned.
            return new SendAccountDetailsCompletedEventArgs
            {
                Cancelled = token.IsCancellationRequested,
                Error = new Exception("Can`t send account details"),
                executeRequestResult = ExecuteRequestResult.Cancelled,
                RequestCounter = requestRepeats
            };
        }
        #endregion
    }
}
