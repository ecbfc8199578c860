/*
 * Fetches and updates the current user's settings through one shared SettingsSource instance, and
 * turns the raw replies into the business-layer settings objects. Each public async method awaits
 * a call on that source, then passes the completed call's arguments to a private parser on the
 * same singleton. Reading settings goes through ParseUserSettings, which applies the reply's
 * values to the settings taken from Core.BL.Managers.SettingsManager.CurrentUserSettings. The
 * private parsers log any exception and record it on the call's Error instead of throwing it to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using fastJSON;

namespace Core.DAL
{
    public class SettingsManager
    {
        /// <summary>
        /// Data source behind both async entry points. The protected constructor creates it, and
        /// every static call reaches this single instance through _me.
        /// </summary>
        private Core.DL.SettingsSource dl;

        /// <summary>
        /// Singleton that the static constructor fills in. The async methods reach the data source
        /// only through this field, never through a fresh instance.
        /// </summary>
        protected static SettingsManager _me;

        /// <summary>
        /// Runs once, before the first static member is used, so _me is already set when either
        /// async method reads it.
        /// </summary>
        static SettingsManager()
        {
            _me = new SettingsManager();
        }

        /// <summary>
        /// Protected, so instances come only from the static constructor or a subclass. Each
        /// instance creates its own SettingsSource.
        /// </summary>
        protected SettingsManager()
        {
            dl = new Core.DL.SettingsSource();
        }

        /// <summary>
        /// Applies the values found in json to the settings from CurrentUserSettings and returns
        /// them. Every key is optional: when HasOptionalAttribute rejects a key, that setting keeps
        /// its earlier value. The method has no catch of its own, so a failed cast below reaches
        /// the caller; ParseGetSettings catches it there.
        /// </summary>
        public static Core.BL.Managers.SettingsManager.GeneralSettings ParseUserSettings(Dictionary<string, object> json)
        {
            var settings = Core.BL.Managers.SettingsManager.CurrentUserSettings;

            // The do/while(false) body runs exactly once and contains no break, so it only groups
            // the steps.
            do
            {
                if (BaseParser.HasOptionalAttribute(json, i.a(19694), typeof(long), i.a(30726)))
                {
                    long modifyDate;
                    // The value goes through ToString and TryParse, so text that is not a whole
                    // number leaves ModifyDate unchanged instead of throwing.
                    if (long.TryParse(json[i.a(19694)].ToString(), out modifyDate))
                        settings.ModifyDate = modifyDate;
                }

                if (BaseParser.HasOptionalAttribute(json, i.a(19157), typeof(Dictionary<string, object>), i.a(31725)))
                {

                    // The three sums are set independently, so a reply carrying only one of them
                    // changes only that one and leaves the other two as they were.
                    var favorites_sum = json[i.a(19157)] as Dictionary<string, object>;

                    if (BaseParser.HasOptionalAttribute(favorites_sum, i.a(31705), typeof(double), i.a(31702)))
                        settings.FavoritesSum1 = Convert.ToDouble(favorites_sum[i.a(31705)]);

                    if (BaseParser.HasOptionalAttribute(favorites_sum, i.a(31686), typeof(double), i.a(31679)))
                        settings.FavoritesSum2 = Convert.ToDouble(favorites_sum[i.a(31686)]);

                    if (BaseParser.HasOptionalAttribute(favorites_sum, i.a(31663), typeof(double), i.a(31652)))
                        settings.FavoritesSum3 = Convert.ToDouble(favorites_sum[i.a(31663)]);
                }

                if (BaseParser.HasOptionalAttribute(json, i.a(31636), typeof(Dictionary<string, object>), i.a(31620)))
                {
                    var tmp = json[i.a(31636)] as Dictionary<string, object>;

                    // Each entry in this block writes to CurrentAppSettings only when the key is
                    // already in the dictionary. Keys that exist only in the reply are ignored,
                    // and the dictionary never grows. The boxed value is cast straight to long, so
                    // a value held as any other type throws InvalidCastException.
                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31593), typeof(long), i.a(31593)))
                    {
                        // Entries compared with == 1 are stored as booleans. A reply value of 1
                        // gives true, and any other number, such as 0 or 2, gives false.
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31593)))
                            settings.CurrentAppSettings[i.a(31593)] = (long)tmp[i.a(31593)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31586), typeof(long), i.a(31586)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31586)))
                            settings.CurrentAppSettings[i.a(31586)] = (long)tmp[i.a(31586)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31571), typeof(long), i.a(31571)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31571)))
                            settings.CurrentAppSettings[i.a(31571)] = (long)tmp[i.a(31571)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31552), typeof(long), i.a(31552)))
                    {
                        // This flag is true only when the reply holds 1 and
                        // BaseSource.CanUseWebSocket is also true. A reply of 1 while
                        // CanUseWebSocket is false stores false.
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31552)))
                            settings.CurrentAppSettings[i.a(31552)] = (long)tmp[i.a(31552)] == 1L && BaseSource.CanUseWebSocket;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31980), typeof(long), i.a(31980)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31980)))
                            settings.CurrentAppSettings[i.a(31980)] = (long)tmp[i.a(31980)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31537), typeof(long), i.a(31537)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31537)))
                            settings.CurrentAppSettings[i.a(31537)] = (long)tmp[i.a(31537)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31525), typeof(long), i.a(31525)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31525)))
                            settings.CurrentAppSettings[i.a(31525)] = (long)tmp[i.a(31525)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31512), typeof(long), i.a(31512)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31512)))
                            settings.CurrentAppSettings[i.a(31512)] = (long)tmp[i.a(31512)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31510), typeof(long), i.a(31510)))
                    {
                        // This entry and several below keep the raw long instead of comparing it
                        // with 1. The dictionary therefore holds bool values for some keys and
                        // long values for others, and code that reads it must know which type each
                        // key carries.
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31510)))
                            settings.CurrentAppSettings[i.a(31510)] = (long)tmp[i.a(31510)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31489), typeof(long), i.a(31489)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31489)))
                            settings.CurrentAppSettings[i.a(31489)] = (long)tmp[i.a(31489)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31474), typeof(long), i.a(31474)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31474)))
                            settings.CurrentAppSettings[i.a(31474)] = (long)tmp[i.a(31474)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31445), typeof(long), i.a(31445)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31445)))
                            settings.CurrentAppSettings[i.a(31445)] = (long)tmp[i.a(31445)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31427), typeof(long), i.a(31427)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31427)))
                            settings.CurrentAppSettings[i.a(31427)] = (long)tmp[i.a(31427)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31403), typeof(long), i.a(31403)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31403)))
                            settings.CurrentAppSettings[i.a(31403)] = (long)tmp[i.a(31403)] == 1;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31379), typeof(long), i.a(31379)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31379)))
                            settings.CurrentAppSettings[i.a(31379)] = (long)tmp[i.a(31379)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31345), typeof(long), i.a(31345)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31345)))
                            settings.CurrentAppSettings[i.a(31345)] = (long)tmp[i.a(31345)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31319), typeof(long), i.a(31319)))
                    {
                        // Same rule as the earlier websocket-gated flag: the stored value is true
                        // only for a reply of 1 while BaseSource.CanUseWebSocket is true.
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31319)))
                            settings.CurrentAppSettings[i.a(31319)] = (long)tmp[i.a(31319)] == 1L && BaseSource.CanUseWebSocket;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31285), typeof(long), i.a(31285)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31285)))
                            settings.CurrentAppSettings[i.a(31285)] = (long)tmp[i.a(31285)] == 1L && BaseSource.CanUseWebSocket;
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(31259), typeof(long), i.a(31259)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(31259)))
                            settings.CurrentAppSettings[i.a(31259)] = (long)tmp[i.a(31259)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(26107), typeof(long), i.a(26107)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(26107)))
                            settings.CurrentAppSettings[i.a(26107)] = (long)tmp[i.a(26107)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(26075), typeof(long), i.a(26075)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(26075)))
                            settings.CurrentAppSettings[i.a(26075)] = (long)tmp[i.a(26075)];
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(26052), typeof(long), i.a(26052)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(26052)))
                            settings.CurrentAppSettings[i.a(26052)] = (long)tmp[i.a(26052)];
                    }

                    // Unlike the dictionary entries, the two host strings have no presence check
                    // on the target. Any value that passes the string check replaces the previous
                    // host.
                    if (BaseParser.HasOptionalAttribute(tmp, i.a(26036), typeof(string), i.a(26036)))
                    {
                        settings.HostMain = Convert.ToString(tmp[i.a(26036)]);
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(26031), typeof(string), i.a(26031)))
                    {
                        settings.HostHelpdesk = Convert.ToString(tmp[i.a(26031)]);
                    }

                    if (BaseParser.HasOptionalAttribute(tmp, i.a(26018), typeof(long), i.a(26018)))
                    {
                        if (settings.CurrentAppSettings.ContainsKey(i.a(26018)))
                            settings.CurrentAppSettings[i.a(26018)] = (long)tmp[i.a(26018)];
                    }

                }

            } while (false);

            // Returns the settings taken from CurrentUserSettings at the top, with the reply's
            // values applied and every absent key left as it was.
            return settings;
        }

        /// <summary>
        /// Builds the result of an update call. It starts with the Error status and the call's own
        /// error, so a call that already failed returns that result without reading the reply.
        /// </summary>
        private Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs ParseUpdateSettingResponse(ApiCallCompletedEventArgs args)
        {
            var ret = new Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs(Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs.UpdateStatus.Error, null, args.Error);

            try
            {

                // The break below limits this loop to one pass. In effect, while(args.Error ==
                // null) is an if that skips parsing when the call failed.
                while (args.Error == null)
                {
                    // Checked with CheckAttribute rather than HasOptionalAttribute, unlike the
                    // message below, which is read only when present.
                    BaseParser.CheckAttribute(args.Reply, i.a(19744), typeof(string), i.a(17251));
                    // The status is read from the reply as a long and cast to the enum. If the stored
                    // value is not a long, this cast throws and lands in the catch.
                    ret.Status = (Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs.UpdateStatus)(long)args.Reply[i.a(19744)];

                    // When the message key is absent, Message keeps the null passed to the
                    // constructor.
                    if (BaseParser.HasOptionalAttribute(args.Reply, i.a(19696), typeof(string), i.a(17251)))
                        ret.Message = Convert.ToString(args.Reply[i.a(19696)]);

                    break;
                };
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                // Replaces the call's Error with a Parse error. This records that a reply arrived
                // but could not be read, and the exception is not rethrown.
                args.Error = new CallError(CallError.ErrorTypes.Parse, (long)CallError.KnownApiErrors.ErrorInParsingResult, args.Url, ex.Message, null, null);
            }

            return ret;
        }

        /// <summary>
        /// Returns null when the call already carried an error or when ParseUserSettings threw.
        /// Otherwise it returns the settings that method produced.
        /// </summary>
        private Core.BL.Managers.SettingsManager.GeneralSettings ParseGetSettings(ApiCallCompletedEventArgs args)
        {
            Core.BL.Managers.SettingsManager.GeneralSettings settings = null;

            try
            {
                // Single-pass loop, as in ParseUpdateSettingResponse: a failed call skips parsing
                // and leaves settings null.
                while (args.Error == null)
                {
                    settings = ParseUserSettings(args.Reply);

                    break;
                };

            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                // Any cast failure inside ParseUserSettings ends up here and is recorded as a
                // Parse error on the call.
                args.Error = new CallError(CallError.ErrorTypes.Parse, (long)CallError.KnownApiErrors.ErrorInParsingResult, args.Url, ex.Message, null, null);
            }

            return settings;
        }

        /// <summary>
        /// Awaits the data source with the caller's cancellation token and access token, passing
        /// json unchanged. It then parses the reply on the singleton. Parse problems are logged and
        /// recorded rather than thrown, so the returned status is the outcome to check.
        /// </summary>
        public async static Task<Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs> UpdateUserSettingsTaskAsync(CancellationToken token, string accessToken, string json)
        {
            var args = await SettingsManager._me.dl.UpdateUserSettings(token, accessToken, json);
            return _me.ParseUpdateSettingResponse(args);
        }

        /// <summary>
        /// Passes md, the token and the optional access token through to the data source. The
        /// result is null when the call failed or its reply could not be parsed, so callers must
        /// check for null before using it.
        /// </summary>
        public async static Task<Core.BL.Managers.SettingsManager.GeneralSettings> GetUserSettingsTaskAsync(CancellationToken token, long md, string accessToken = null)
        {
            var args = await SettingsManager._me.dl.GetUserSettings(token, md, accessToken);
            return _me.ParseGetSettings(args);
        }
    }
}
