/*
 * Turns helpdesk API replies into business-layer completion event args. Each public static method
 * awaits one call on the shared HelpdeskSource held by a singleton, then passes the raw reply to a
 * matching private handler. The handlers skip parsing when the call already carries an error.
 * Otherwise they read fields through BaseParser checks and ParseResult. Any exception thrown while
 * reading is logged and replaces Error on that same args object with a Parse CallError, so parse
 * failures come back inside the returned args rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.DAL {
    public class HelpdeskManager {
        /// <summary>
        /// The only instance, built by the static constructor before any static member is used;
        /// every public method goes through it, so concurrent calls share its one source.
        /// </summary>
        private static HelpdeskManager self;
        /// <summary>
        /// Sends every request; created once in the constructor and never replaced.
        /// </summary>
        HelpdeskSource source;
        /// <summary>
        /// Layout that reply timestamps must match exactly, read with the invariant culture; text
        /// with a 'T' separator or without seconds fails to parse.
        /// </summary>
        private const string TimestampFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Protected, so outside code cannot make a second instance except through a subclass.
        /// </summary>
        protected HelpdeskManager() {
            source = new HelpdeskSource();
        }

        static HelpdeskManager() {
            self = new HelpdeskManager();
        }

        /// <summary>
        /// Turns an add-message reply into event args. On a parse failure, messages is set to null,
        /// args.Error is replaced by a Parse error, and any result or message read before the failure
        /// is kept.
        /// </summary>
        private BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs HandleAddMessage(ApiCallCompletedEventArgs args) {

            Dictionary<long, BL.HelpdeskMessage> messages = null;
            bool result = false;
            string message = "";
            if (args.Error == null) {
                try {
                    // Empty rather than null from here on, so a good reply without a 'messages'
                    // entry yields an empty map.
                    messages = new Dictionary<long, BL.HelpdeskMessage>();
                    // Fills result and message from the reply's optional fields, leaving false and
                    // an empty string when they are absent.
                    ParseResult(args, out result, out message);
                    if (BaseParser.HasOptionalAttribute(args.Reply, "messages", typeof(Dictionary<string, object>), "message")) {
                        foreach (var message_pair in (args.Reply["messages"] as Dictionary<string, object>)) {
                            var context = String.Format("message.{0}", message_pair.Key);
                            long key;
                            // Reply keys arrive as strings and must parse as a long: "42" becomes
                            // 42, while "abc" aborts the whole parse with a Parse error.
                            if (!long.TryParse(message_pair.Key, out key)) {
                                throw new Exception("AddMessage: Format: expected an integer as a key, but was: " + message_pair.Key);
                            }
                            // A null value also lands in the catch, because GetType on it throws
                            // while the error text is built.
                            if (!(message_pair.Value is Dictionary<string, object>)) {
                                throw new Exception(String.Format("AddMessage: Format: expected a dictionary as a value for key '{0}', but was {1}", message_pair.Key, message_pair.Value.GetType()));
                            }
                            // Add throws on a repeated key, for example "1" and "01" both parsing
                            // to 1, and the catch turns that into a Parse error.
                            messages.Add(key, ParseHelpdeskMessage(message_pair.Value as Dictionary<string, object>, context));
                        }
                        // Rebuilds the map in ascending CreationTimestamp order and re-keys it by
                        // each message's Id. Entries keyed "7" with time 200 and "3" with time 100
                        // are inserted 3 first, then 7. Two messages with the same Id make
                        // ToDictionary throw, which ends as a Parse error.
                        messages = messages.Values.OrderBy (m => m.CreationTimestamp).ToDictionary (m => m.Id);
                    }
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    messages = null;
                    args.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null,
                       null);
                }
            }
            // Error here is the call's own error, the Parse error from the catch, or null on
            // success.
            return new BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs(messages, result, message, args.Error);
        }

        /// <summary>
        /// Builds one message from a reply entry. The required fields are checked before any cast
        /// runs, and each check receives a context such as "message.42".
        /// </summary>
        private BL.HelpdeskMessage ParseHelpdeskMessage(Dictionary<string, object> data, string context) {
            BL.HelpdeskMessage.StatusEnum status;
            BaseParser.CheckAttribute(data, "message_id", typeof(long), context);
            BaseParser.CheckAttribute(data, "status", typeof(long), context);
            BaseParser.CheckAttribute(data, "message", typeof(string), context);
            BaseParser.CheckAttribute(data, "timestamp", typeof(string), context);
            BaseParser.CheckAttribute(data, "timestamp", typeof(long), context);
            // The enum cast does no range check, so a status number with no named member still
            // becomes that numeric value.
            status = (BL.HelpdeskMessage.StatusEnum)(long)data["status"];
            // A text that does not match TimestampFormat throws FormatException, which the calling
            // handler's catch turns into a Parse error.
            var timestamp = DateTime.ParseExact(Convert.ToString(data["timestamp"]), TimestampFormat, System.Globalization.CultureInfo.InvariantCulture);
            // CreationTimestamp is the same time in Unix seconds; the text cannot be cast to a long.
            BL.HelpdeskMessage m = new BL.HelpdeskMessage((long)data["message_id"], status, Convert.ToString(data["message"]), timestamp, (long)(timestamp - new DateTime(1970, 1, 1)).TotalSeconds);
            // The optional 'flags' text is stored in Username, and the optional 'source' text in
            // Src; both stay unset when absent.
            if (BaseParser.HasOptionalAttribute(data, "flags", typeof(string), context)) {
                m.Username = Convert.ToString(data["flags"]);
            }
            if (BaseParser.HasOptionalAttribute(data, "source", typeof(string), context)) {
                m.Src = Convert.ToString(data["source"]);
            }
            return m;
        }


        /// <summary>
        /// Parses the same 'messages' map as HandleAddMessage and also builds a UserInfo from the
        /// reply. On failure, messages and userinfo are reset to null, while result and radio keep
        /// whatever ParseResult had read.
        /// </summary>
        private BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs HandleListMessages(Core.DL.ApiCallCompletedEventArgs args) {
            Dictionary<long, BL.HelpdeskMessage> messages = null;
            bool result = false;
            BL.UserInfo userinfo = null;
            string radio = "";
            if (args.Error == null) {
                try {
                    messages = new Dictionary<long, BL.HelpdeskMessage>();
                    // The reply's 'message' text is returned as radio.
                    ParseResult(args, out result, out radio);
                    BaseParser.CheckAttribute(args.Reply, "uid", typeof(long), "message");
                    // The uid field is checked first, but user_uname is read without a check; any
                    // exception from that read ends in the catch as a Parse error.
                    userinfo = new BL.UserInfo((long)args.Reply["uid"], Convert.ToString(args.Reply["user_uname"]), -1);
                    if (BaseParser.HasOptionalAttribute(args.Reply, "messages", typeof(Dictionary<string, object>), "message")) {
                        foreach (var message_pair in (args.Reply["messages"] as Dictionary<string, object>)) {
                            var context = String.Format("message.{0}", message_pair.Key);
                            long key;
                            if (!long.TryParse(message_pair.Key, out key)) {
                                throw new Exception("ListMessages: Format: expected an integer as a key, but was: " + message_pair.Key);
                            }
                            if (!(message_pair.Value is Dictionary<string, object>)) {
                                throw new Exception(String.Format("ListMessages: Format: expected a dictionary as a value for key '{0}', but was {1}", message_pair.Key, message_pair.Value.GetType()));
                            }
                            messages.Add(key, ParseHelpdeskMessage(message_pair.Value as Dictionary<string, object>, context));
                        }
                        // Same ordering and re-keying by Id as in HandleAddMessage.
                        messages = messages.Values.OrderBy (m => m.CreationTimestamp).ToDictionary (m => m.Id);
                    }
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    messages = null;
                    args.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null,
                       null);
                    userinfo = null;
                }
            }
            return new BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs(messages, userinfo, result, radio, args.Error);
        }

        /// <summary>
        /// The uid, group and code values stay -1 and messages stays null when the call already
        /// failed.
        /// </summary>
        private BL.Managers.HelpdeskManager.AuthorizeCompletedEventArgs HandleAuthorize(Core.DL.ApiCallCompletedEventArgs args) {
            bool authorized = false;
            long uid = -1;
            long group = -1;
            long code = -1;
            Dictionary<long, BL.HelpdeskMessage> messages = null;
            bool result = false;
            string message = "";
            if (args.Error == null) {
                try {
                    ParseResult(args, out result, out message);
                    // Here 'result' is required, although ParseResult treats it as optional, so on
                    // success authorized and result hold the same value.
                    BaseParser.CheckAttribute(args.Reply, "result", typeof(bool), "message");
                    BaseParser.CheckAttribute(args.Reply, "uid", typeof(long), "message");
                    BaseParser.CheckAttribute(args.Reply, "user_group", typeof(long), "message");
                    BaseParser.CheckAttribute(args.Reply, "code", typeof(long), "message");
                    authorized = (bool)args.Reply["result"];
                    uid = (long)args.Reply["uid"];
                    group = (long)args.Reply["user_group"];
                    code = (long)args.Reply["code"];
                    // Unlike the other handlers, messages stays null when the reply has no
                    // 'messages' entry. The map is not re-sorted and keeps the reply's keys.
                    if (BaseParser.HasOptionalAttribute(args.Reply, "messages", typeof(Dictionary<string, object>), "message")) {
                        messages = new Dictionary<long, BL.HelpdeskMessage>();
                        foreach (var message_pair in args.Reply["messages"] as Dictionary<string, object>) {
                            var context = String.Format("message.{0}", message_pair.Key);
                            long key;
                            if (!long.TryParse(message_pair.Key, out key)) {
                                throw new Exception("ListMessages: Format: expected an integer as a key, but was: " + message_pair.Key);
                            }
                            if (!(message_pair.Value is Dictionary<string, object>)) {
                                throw new Exception(String.Format("ListMessages: Format: expected a dictionary as a value for key '{0}', but was {1}", message_pair.Key, message_pair.Value.GetType()));
                            }
                            messages.Add(key, ParseHelpdeskMessage(message_pair.Value as Dictionary<string, object>, context));
                        }
                    }
                } catch (Exception ex) {
                    // Only authorized and uid are reset. Group, code, messages, result and message
                    // keep any values read before the throw.
                    Logging.Error(ex.Message);
                    authorized = false;
                    uid = -1;
                    args.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null,
                       null);
                }
            }
            return new BL.Managers.HelpdeskManager.AuthorizeCompletedEventArgs(authorized, uid, group, code, messages, result, message, args.Error);
        }



        /// <summary>
        /// Reads the common 'result' and 'message' fields, leaving false and an empty string when
        /// the checks do not report them. Callers that need 'result' to be present add their own
        /// CheckAttribute.
        /// </summary>
        private void ParseResult(ApiCallCompletedEventArgs args, out bool result, out string message) {
            result = false;
            message = "";
            if (BaseParser.HasOptionalAttribute(args.Reply, "result", typeof(bool), "message")) {
                result = (bool)args.Reply["result"];
            }
            if (BaseParser.HasOptionalAttribute(args.Reply, "message", typeof(string), "message")) {
                message = Convert.ToString(args.Reply["message"]);
            }
        }


        /// <summary>
        /// Reads the required 'result' as success and the optional 'list' of operator groups. On
        /// failure success and message are cleared, but result keeps what ParseResult read.
        /// </summary>
        private BL.Managers.HelpdeskManager.CallOperatorsCompletedEventArgs HandleCallOperatorsComplete(Core.DL.ApiCallCompletedEventArgs args) {
            bool success = false;
            string message = "";
            bool result = false;
            List<BL.HelpdeskMessageGroup> groups = null;
            if (args.Error == null) {
                try {
                    ParseResult(args, out result, out message);
                    BaseParser.CheckAttribute(args.Reply, "result", typeof(bool), "message");
                    success = (bool)args.Reply["result"];
                    // ParseGroups catches its own failures and returns null, so a malformed list
                    // leaves Groups null without setting Error.
                    if (BaseParser.HasOptionalAttribute(args.Reply, "list", typeof(List<object>), "message")) {
                        groups = ParseGroups(args.Reply["list"] as List<object>);
                    }
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    success = false;
                    message = "";
                    args.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, 2L, args.Url,
                       ex.Message, null, null);
                }
            }
            // Groups is assigned after construction; it is null when the list was missing,
            // malformed, or parsing failed earlier.
            return new BL.Managers.HelpdeskManager.CallOperatorsCompletedEventArgs(success, result, message, args.Error) { Groups = groups };
        }

        /// <summary>
        /// Builds the group list from the reply's entries. An entry that is not a dictionary gives
        /// a null g and throws on the first index. A missing key or a non-long id or order also
        /// throws. Any failure is logged and discards the whole list, returning null rather than
        /// the groups read so far.
        /// </summary>
        private List<BL.HelpdeskMessageGroup> ParseGroups(List<object> list) {
            List<BL.HelpdeskMessageGroup> result;
            try {
                result = new List<BL.HelpdeskMessageGroup>();
                foreach (var group in list) {
                    var g = group as Dictionary<string, object>;
                    result.Add (new BL.HelpdeskMessageGroup ((long)g["id"], (long)g["order"], Convert.ToString (g["name"])));
                }
                // Sorts ascending by Order; orders 3, 1, 2 come out as 1, 2, 3. OrderBy is stable,
                // so equal orders keep their reply order.
                return result.OrderBy (g => g.Order).ToList();
            } catch (Exception ex) {
                Logging.Error(ex.Message);
                return null;
            }

        }


        /// <summary>
        /// Requires 'result', so on success success, result and parsedResult all hold the reply's
        /// 'result'. Both debugMessage and message hold its 'message' text.
        /// </summary>
        private BL.Managers.HelpdeskManager.SendMailCompletedEventArgs HandleSendMailComplete(Core.DL.ApiCallCompletedEventArgs args) {
            bool success = false;
            bool result = false;
            bool parsedResult = false;
            string message = "";
            string debugMessage = "";
            if (args.Error == null) {
                try {
                    BaseParser.CheckAttribute(args.Reply, "result", typeof(bool), "message");
                    if (BaseParser.HasOptionalAttribute(args.Reply, "result", typeof(bool), "message")) {
                        success = (bool)args.Reply["result"];
                    }
                    if (BaseParser.HasOptionalAttribute(args.Reply, "message", typeof(string), "message")) {
                        debugMessage = Convert.ToString(args.Reply["message"]);
                    }
                    result = (bool)args.Reply["result"];
                    this.ParseResult(args, out parsedResult, out message);
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    // The reset covers success, result and message, while debugMessage and
                    // parsedResult keep any values read before the throw.
                    success = false;
                    result = false;
                    message = "";
                    args.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, 2L, args.Url,
                       ex.Message, null, null);
                }
            }
            // The constructor takes result before success, matching neither the declaration order
            // nor the read order.
            return new BL.Managers.HelpdeskManager.SendMailCompletedEventArgs(result, success, debugMessage, parsedResult, message, args.Error);
        }

        /// <summary>
        /// The reply body is not read; only the call's own error is passed on.
        /// </summary>
        private BL.Managers.HelpdeskManager.CloseDialogCompletedEventArgs HandleStopDialog(Core.DL.ApiCallCompletedEventArgs args) {
            return new BL.Managers.HelpdeskManager.CloseDialogCompletedEventArgs(args.Error);
        }

        /// <summary>
        /// Reads only the common fields. On failure, result and message keep whatever ParseResult
        /// set before it threw.
        /// </summary>
        private BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs HandleHistoryRequest(Core.DL.ApiCallCompletedEventArgs args) {
            string message = "";
            bool result = false;
            if (args.Error == null) {
                try {
                    this.ParseResult(args, out result, out message);
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    args.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null,
                       null);
                }
            }
            return new BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs(result, message, args.Error);
        }



        /// <summary>
        /// Sends the message through the shared source, then parses the reply on the continuation
        /// after the await. Parse failures arrive in the returned args' Error, while an exception
        /// from the awaited source call propagates to the caller.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs> AddMessageTaskAsync(CancellationToken token, long id, long accessToken,
                string message, long timestamp, string deviceId, string LangIso3) {
            Core.DL.ApiCallCompletedEventArgs response = await self.source.AddMessageTask(token: token, id: id, accessToken: accessToken,
                message: message, timestamp: timestamp, deviceId: deviceId, langIso3: LangIso3);
            return self.HandleAddMessage(response);
        }

        /// <summary>
        /// Requests the message list, passing md through unchanged, and returns the parsed messages
        /// together with the user's uid and name.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs> ListMessagesTaskAsync(CancellationToken token, long id, long accessToken,
                            long md, string deviceId, string langIso3) {
            Core.DL.ApiCallCompletedEventArgs response = await self.source.ListMessagesTask(token: token, id: id, accessToken: accessToken,
                                                               md: md, deviceId: deviceId, langIso3: langIso3);
            return self.HandleListMessages(response);
        }


        /// <summary>
        /// The uid may be null and is forwarded as given. The reply is parsed into authorization
        /// flags, ids and any attached messages.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.AuthorizeCompletedEventArgs> AuthorizeTask(CancellationToken token, string login, long? uid, long group,
                            string message, string deviceId, string langIso3) {
            Core.DL.ApiCallCompletedEventArgs response = await self.source.AuthorizeTask(token: token, login: login, uid: uid, group: group,
                message: message, deviceId: deviceId, langIso3: langIso3);
            return self.HandleAuthorize(response);
        }


        /// <summary>
        /// Takes no user arguments beyond the device and language; the reply yields the success
        /// flag and the optional group list.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.CallOperatorsCompletedEventArgs> CallOperatorsTask(CancellationToken token, string deviceId, string langIso3) {

            Core.DL.ApiCallCompletedEventArgs response = await self.source.CallOperatorsTask(token, deviceId, langIso3);
            return self.HandleCallOperatorsComplete(response);
        }



        /// <summary>
        /// Forwards the mail fields, including a possibly null uid, and returns the several result
        /// flags and message texts that HandleSendMailComplete reads.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.SendMailCompletedEventArgs> SendMailTask(CancellationToken token, string message, string email, string username,
                            long group, long? uid, string deviceId, string langIso3) {
            Core.DL.ApiCallCompletedEventArgs response = await self.source.SendMailTask(token: token, message: message, email: email,
                username: username, group: group, uid: uid, deviceId: deviceId, langIso3: langIso3);
            return self.HandleSendMailComplete(response);
        }



        /// <summary>
        /// The returned args carry only an error, so success means only that the call itself
        /// reported none.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.CloseDialogCompletedEventArgs> CloseDialogTaskAsync(CancellationToken token, long id,
                            long accessToken, string deviceId, string LangIso3) {
            Core.DL.ApiCallCompletedEventArgs response = await self.source.CloseDialogTask(token: token, id: id, accessToken: accessToken,
                deviceId: deviceId, langIso3: LangIso3);
            return self.HandleStopDialog(response);
        }

        /// <summary>
        /// Sends the history request for the given email and returns the common result flag and
        /// message.
        /// </summary>
        public static async Task<BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs> HistoryRequestTaskAsync(CancellationToken token, long id,
                            long accessToken, string email, string deviceId, string LangIso3) {
            Core.DL.ApiCallCompletedEventArgs response = await self.source.HistoryRequestTask(token: token, id: id, accessToken: accessToken,
                email: email, deviceId: deviceId, langIso3: LangIso3);
            return self.HandleHistoryRequest(response);
        }

    }
}
