// Stand-in for the betting backend: the helpdesk's calls that the chat routes (Endpoints.Cart.cs) don't serve: the
// offline message by mail, the chat history by mail, and the bans the operator check reports.
using System.Collections.Generic;
using System.Linq;
using Core.DL;
using Newtonsoft.Json.Linq;

namespace Server
{
	public sealed partial class BackendServer
	{
		partial void RegisterHelpdeskRoutes()
		{
			Route(HelpdeskBase + BaseSource.API_METHOD_SEND_MAIL, HelpdeskSendMail);
			Route(HelpdeskBase + BaseSource.API_METHOD_HISTORY, HelpdeskHistory);
		}

		/// <summary>
		/// The mails the helpdesk received (offline messages and history requests), kept under "helpdeskMails".
		/// </summary>
		private JArray HelpdeskMails
		{
			get
			{
				if (State.Data["helpdeskMails"] == null)
				{
					State.Data["helpdeskMails"] = new JArray();
				}
				return (JArray)State.Data["helpdeskMails"];
			}
		}

		/// <summary>
		/// The ban message of the device asking ("" when it isn't banned): a ban of "helpdeskBans" applies to each
		/// device id that holds its "device" text.
		/// </summary>
		private string HelpdeskBanMessage(ApiRequest request)
		{
			var ban = (State.Data["helpdeskBans"] ?? new JArray()).FirstOrDefault(b => (request["device_id"] ?? "").Contains((string)b["device"]));
			return ban == null ? "" : (string)ban["message"];
		}

		/// <summary>
		/// An offline message: the sender's name, e-mail and text, for the helpdesk to answer by mail.
		/// </summary>
		private object HelpdeskSendMail(ApiRequest request)
		{
			lock (State.Lock)
			{
				if (string.IsNullOrWhiteSpace(request["Email"]) || string.IsNullOrWhiteSpace(request["Message"]))
				{
					return Ok(new Dictionary<string, object> { { "result", false }, { "message", "The e-mail and the message are required" } });
				}
				HelpdeskMails.Add(new JObject { { "email", request["Email"] }, { "name", request["Name"] }, { "message", request["Message"] }, { "group", request.Long("group") }, { "device", request["device_id"] } });
				State.Changed();
				return Ok(new Dictionary<string, object> { { "result", true }, { "message", "" } });
			}
		}

		/// <summary>
		/// Mails the messages of a chat session to the address given.
		/// </summary>
		private object HelpdeskHistory(ApiRequest request)
		{
			lock (State.Lock)
			{
				var session = HelpdeskSession(request);
				if (string.IsNullOrWhiteSpace(request["Email"]))
				{
					return Ok(new Dictionary<string, object> { { "result", false }, { "message", "The e-mail is required" } });
				}
				HelpdeskMails.Add(new JObject { { "email", request["Email"] }, { "name", session["login"] }, { "message", string.Join("\n", session["messages"].Select(m => (string)m["message"])) }, { "group", session["group"] }, { "device", request["device_id"] } });
				State.Changed();
				return Ok(new Dictionary<string, object> { { "result", true }, { "message", "" } });
			}
		}
	}
}
