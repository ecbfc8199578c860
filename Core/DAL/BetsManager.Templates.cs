/*
 * Turns API replies into business objects for the bets manager. GetSports wraps parsed sport types
 * with the call's error. GetTemplatesAsync requests the templates reply in the current language
 * and hands it to ParseTemplatesAsync; if the call reported no error, it stores the resulting
 * market templates and the given url on the shared _me instance. Parsing also writes static
 * Template state (ntime and VisualGroupsData), and the visual groups are filled before the markets
 * so new templates can see them. A bad entry is reported and skipped, while any other failure
 * yields an empty template set.
 */
using Core.BL.Managers;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DAL
{
    public partial class BetsManager 
    {
        /// <summary>
        /// The call's error is passed along unchanged, and the sport types are parsed whether or
        /// not it is set.
        /// </summary>
        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetSports(ApiCallCompletedEventArgs e)
        {
            var types = await ParseSportTypesAsync(e);
            return new Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs(types, e.Error);
        }

        /// <summary>
        /// Never returns null: it returns either the dictionary built from Markets and AddMarkets,
        /// or an empty one when a failure escapes the per-entry handlers. In that case entries
        /// parsed so far are dropped, but static Template state already written stays.
        /// </summary>
        private static async Task<Dictionary<long, Core.BL.Template>> ParseTemplatesAsync(ApiCallCompletedEventArgs e)
        {
            Dictionary<long, Core.BL.Template> templates = null;
            try
            {
                Dictionary<long, Core.BL.Template> templ = new Dictionary<long, Core.BL.Template>();
                // Parsing runs as a separate task, and any exception thrown inside it surfaces at
                // this await and reaches the outer catch.
                await Task.Factory.StartNew(() =>
                {
                    Dictionary<string, object> reply = e.Reply;

                    if (BaseParser.HasOptionalAttribute(reply, "NTIME", typeof(long), "Markets of odds provider"))
                    {
                        Core.BL.Template.ntime = (long)(reply["NTIME"]);
                    }

                    if (BaseParser.HasOptionalAttribute(reply, "VisualGroups", typeof(Dictionary<string, object>), "Markets of odds provider"))
                    {
                        // Read before the markets: a template keeps only the visual group ids
                        // that VisualGroupsData holds when it is built.
                        // Only cleared when the reply carries VisualGroups; otherwise groups from
                        // an earlier parse stay in the static collection.
                        Core.BL.Template.VisualGroupsData.Clear();
                        foreach (var item in reply["VisualGroups"] as Dictionary<string, object>)
                        {
                            // Each group is handled on its own: a non-numeric key or a repeated id
                            // throws here (long.Parse, Dictionary.Add), is reported against this
                            // reply's url, and only that group is skipped.
                            try
                            {
                                string key = string.Format("VisualGroups {0}", item.Key);
                                long vgId = 0;
                                string vgName = "";
                                long numRow = 0;
                                BaseParser.CheckAttribute(item.Value, "VisualGroupName", typeof(string), key);
                                BaseParser.CheckAttribute(item.Value, "NumberOfRow", typeof(long), key);
                                vgId = long.Parse(item.Key);
                                vgName = Convert.ToString((item.Value as Dictionary<string, object>)["VisualGroupName"]);
                                numRow = (long)(item.Value as Dictionary<string, object>)["NumberOfRow"];
                                Core.BL.Template.VisualGroupsData.Add(vgId, new Core.BL.VisualGroup(vgId, vgName, numRow));
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(e.Url, ex.Message);
                            }
                        }
                    }

                    // Markets is the one required section: if it is absent, indexing
                    // reply["Markets"] throws and the whole parse falls back to an empty
                    // dictionary.
                    BaseParser.CheckAttribute(reply, "Markets", typeof(Dictionary<string, object>), "Markets of odds provider");
                    foreach (var item in reply["Markets"] as Dictionary<string, object>)
                    {
                        try
                        {
                            string key = string.Format("market {0}", item.Key);
                            // Markets without an Outcomes list are skipped with no notification;
                            // ActionsData and Info are optional and are passed as null when
                            // absent.
                            if (BaseParser.HasOptionalAttribute(item.Value, "Outcomes", typeof(List<object>), key))
                            {
                                Dictionary<string, object> action = null;
                                Dictionary<string, object> info = null;
                                if (BaseParser.HasOptionalAttribute(item.Value, "ActionsData", typeof(Dictionary<string, object>), key))
                                    action = (item.Value as Dictionary<string, object>)["ActionsData"] as Dictionary<string, object>;
                                if (BaseParser.HasOptionalAttribute(item.Value, "Info", typeof(Dictionary<string, object>), key))
                                    info = (item.Value as Dictionary<string, object>)["Info"] as Dictionary<string, object>;
                                Core.BL.Template t = new Core.BL.Template(long.Parse(item.Key), (item.Value as Dictionary<string, object>)["Outcomes"] as List<object>, action, info);
                                // Dictionary.Add throws on a repeated id, so the first market with
                                // that id is kept and the repeat is reported.
                                templ.Add(t.Id, t);
                            }
                        }
                        catch (Exception ex)
                        {
                            CallError.ProcessNotification(e.Url, ex.Message);
                        }
                    }

                    // AddMarkets entries carry only Info and become templates with no outcomes and
                    // no actions.
                    if (BaseParser.HasOptionalAttribute(reply, "AddMarkets", typeof(Dictionary<string, object>), "Markets of odds provider"))
                    {
                        foreach (var item in reply["AddMarkets"] as Dictionary<string, object>)
                        {
                            try
                            {
                                string key = string.Format("market {0}", item.Key);
                                if (BaseParser.HasOptionalAttribute(item.Value, "Info", typeof(Dictionary<string, object>), key))
                                {
                                    Core.BL.Template t = new Core.BL.Template(long.Parse(item.Key), null, null, (item.Value as Dictionary<string, object>)["Info"] as Dictionary<string, object>);
                                    // An AddMarkets id already taken by Markets throws here, so
                                    // the Markets template survives; for example, Markets 12 and
                                    // AddMarkets 12 leave the one with outcomes.
                                    templ.Add(t.Id, t);
                                }
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(e.Url, ex.Message);
                            }
                        }
                    }
                });
                templates = templ;
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                templates = new Dictionary<long, Core.BL.Template>();
            }
            finally
            {
                // Runs on success and failure alike and drops the raw reply from the event args,
                // so callers must not read e.Reply after parsing.
                e.Reply = null;
            }

            return templates;
        }

        public static async Task GetTemplatesAsync(string url)
        {
            string requestUrl = "TEMPLATES_REQUEST_URL";
            // The language parameter is appended so the templates come back in the current
            // language.
            requestUrl += _me.src.GetLangUrlParam(LanguageMapper.CurrentLanguage, true);
            ApiCallCompletedEventArgs args = await _me.src.GetApiRequestTask(requestUrl, CancellationToken.None, null, null, 0, false, false);
            // On a failed call nothing is parsed, and the previous Templates and url stay in
            // place.
            if (args.Error != null) return;
            var templates = await ParseTemplatesAsync(args);

            _me.Templates = templates;
            // The url argument plays no part in the request; it is only recorded after the
            // templates have been replaced.
            _me.url = url;
        }
    }     
}
