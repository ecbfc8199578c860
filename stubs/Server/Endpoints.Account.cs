// Part of the backend stand-in: sign-in, account, settings, version, pages, geolocation and error reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core;
using Core.BL.Managers;
using AuthorizationManager = Core.BL.Managers.AuthorizationManager;
using SettingsManager = Core.BL.Managers.SettingsManager;
using Core.DAL;
using Core.DL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	public sealed partial class BackendServer
	{
		/// <summary>
		/// The lifetime of a session token, in seconds.
		/// </summary>
		private const long TokenLifetime = 3600;

		/// <summary>
		/// The account details: the reply's attribute, and the form field that changes it (also its key
		/// in the account's "details").
		/// </summary>
		private static readonly string[][] DetailFields =
		{
			new[] { ApiConstants.Attributes.FirstName, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_FIRST_NAME },
			new[] { ApiConstants.Attributes.SecondName, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_SECOND_NAME },
			new[] { ApiConstants.Attributes.LastName, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_LAST_NAME },
			new[] { ApiConstants.Attributes.Email, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_EMAIL },
			new[] { ApiConstants.Attributes.IdCountry, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_COUNTRY },
			new[] { ApiConstants.Attributes.City, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_CITY },
			new[] { ApiConstants.Attributes.Adress, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ADRESS },
			new[] { ApiConstants.Attributes.Phone, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE },
			new[] { ApiConstants.Attributes.PhonePass, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE_PASS },
			new[] { ApiConstants.Attributes.IdDocType, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_DOC_TYPE },
			new[] { ApiConstants.Attributes.SubscribedToNews, Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SUBSCRIBEDTONEWS }
		};

		/// <summary>
		/// The favourite stakes in the settings reply (hidden keys) and in the settings the app sends.
		/// </summary>
		private static readonly string[] FavoriteReplyKeys = { global::i.a(31705), global::i.a(31686), global::i.a(31663) };
		private static readonly string[] FavoriteSentKeys = { Constants.FavoritesSum1, Constants.FavoritesSum2, Constants.FavoritesSum3 };

		/// <summary>
		/// Where the registration form is submitted (the form names it, the app has no path of its own for it).
		/// </summary>
		private const string RegisterPath = "/register";

		partial void RegisterAccountRoutes()
		{
			Route(BaseSource.API_METHOD_GET_TOKEN, GetToken);
			Route(BaseSource.API_METHOD_RENEW_TOKEN, RenewToken);
			Route(BaseSource.API_METHOD_GET_ACCOUNT_INFO, request => Ok(AccountInfoValue(SessionAccount(request))));
			Route(BaseSource.API_METHOD_GET_ACCOUNT_DETAILS, AccountDetails);
			Route(BaseSource.API_METHOD_SET_ACCOUNT_DETAILS, SetAccountDetails);
			Route(BaseSource.API_METHOD_GET_ACCOUNT_DOC_DETAILS, AccountDocuments);
			Route(BaseSource.API_METHOD_SET_ACCOUNT_DOCS_DETAILS, SetAccountDocuments);
			Route(BaseSource.API_METHOD_GET_PAYPASS, request => Paypass(request, AuthorizationManager.PaypassStatus.NA, AuthorizationManager.PaypassStatus.PasswordNotSet, AuthorizationManager.PaypassStatus.ResetCompleted));
			Route(BaseSource.API_METHOD_RESET_PAYPASS, request => Paypass(request, AuthorizationManager.PaypassStatus.ResetPending, AuthorizationManager.PaypassStatus.CreateNeeded, AuthorizationManager.PaypassStatus.NA));
			Route(BaseSource.API_METHOD_CHECK_PAYPASS_STATUS, CheckPaypass);
			Route(BaseSource.API_METHOD_GET_REGISTRATION_FORM, RegistrationForm);
			Route(RegisterPath, Register);
			Route(BaseSource.API_METHOD_GET_ADDITIONAL_MENU_CONTENT, request => Ok(((JObject)State.Data["additionalMenu"]).Properties().ToDictionary(p => p.Name, p => (object)new Dictionary<string, object> { { "name", (string)p.Value["name"] }, { "order", (long)p.Value["order"] } })));
			Route(BaseSource.API_METHOD_GET_ADDITIONAL_MENU_PAGE, AdditionalMenuPage);
			Route(BaseSource.API_METHOD_GET_USER_SETTINGS, UserSettings);
			Route(BaseSource.API_METHOD_UPDATE_USER_SETTINGS, UpdateUserSettings);
			Route(BaseSource.API_METHOD_GET_UPDATE_INFO, UpdateInfo);
			Route(BaseSource.API_METHOD_GET_IS_REGION_ALLOWED, RegionAllowed);
			Route(BaseSource.BaseUrl + ErrorReportingManager.API_Path_SendErrorReport, ErrorReport);
		}

		#region Sessions and account info

		private JObject AccountByLogin(string login)
		{
			return State.Data["accounts"].Cast<JObject>().FirstOrDefault(a => (string)a["login"] == login);
		}

		/// <summary>
		/// The account of the request's session; without one the request is refused with the code that
		/// signs the app out.
		/// </summary>
		private JObject SessionAccount(ApiRequest request)
		{
			string login;
			if (request.Token == null || !State.Sessions.TryGetValue(request.Token, out login))
			{
				throw new ApiException(4, "Not signed in");
			}
			return AccountByLogin(login);
		}

		private Dictionary<string, object> NewSession(JObject account)
		{
			string token = Guid.NewGuid().ToString("N");
			State.Sessions[token] = (string)account["login"];
			return new Dictionary<string, object> { { Res.AT_JSON_CODE, token }, { Res.AT_JSON_EXPIRES, TokenLifetime } };
		}

		/// <summary>
		/// Login: the password must match the account's, else error 2 (wrong login or password).
		/// </summary>
		private object GetToken(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = AccountByLogin(request[Constants.CONTROLLER_API_METHOD_PARAM_LOGIN]);
				if (account == null || (string)account["password"] != request[Constants.CONTROLLER_API_METHOD_PARAM_PASS])
				{
					throw new ApiException(2, "Wrong login or password");
				}
				var reply = NewSession(account);
				reply[Res.S_USERSETTINGS] = AccountInfoValue(account);
				return Ok(reply);
			}
		}

		/// <summary>
		/// A new token beside the session's one (requests the app sent with the old one meanwhile still count), with the account info.
		/// </summary>
		private object RenewToken(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				var reply = AccountInfoValue(account);
				foreach (var pair in NewSession(account))
				{
					reply[pair.Key] = pair.Value;
				}
				return Ok(reply);
			}
		}

		/// <summary>
		/// The account info: the balance is the available money; the stakes of the current bets and the
		/// sums held by pending withdrawals (the cart group's "bets" and "withdrawals") make up the total.
		/// </summary>
		private Dictionary<string, object> AccountInfoValue(JObject account)
		{
			double available = (double)account["balance"];
			double bets = AccountRows("bets", account).Where(b => (long)b["status"] == (long)Core.BL.CommonBet.BetStatus.Current).Sum(b => (double)b["sum"]);
			double requested = AccountRows("withdrawals", account).Where(w => (long)w["status"] == (long)Core.BL.Withdrawal.WithdrawalStatus.Pending).Sum(w => (double)w["amount"]);
			var balance = new Dictionary<string, object>
			{
				{ Res.AIB_JSON_CREDIT, available },
				{ Res.AIB_JSON_AVAIL, available },
				{ Res.AIB_JSON_CURR_BETS, bets },
				{ Res.AIB_JSON_TOTAL, available + bets + requested },
				{ Res.AIB_JSON_CURR, (string)account["currency"] },
				{ Res.AIB_JSON_REQUESTED, requested },
				{ Res.AIB_JSON_BONUS, (double)account["bonus"] }
			};
			return new Dictionary<string, object>
			{
				{ Res.AI_JSON_LOGIN, (string)account["login"] },
				{ Res.AI_JSON_UPDWARN, (string)account["upl"] },
				{ Res.AI_JSON_USERID, (long)account["id"] },
				{ Res.AI_JSON_DOCTYPE, (long)account["type"] },
				{ Res.AI_JSON_MINBETLINE, (double)account["minBetLine"] },
				{ Res.AI_JSON_MINBETLIVE, (double)account["minBetLive"] },
				{ Res.AI_JSON_BLOCKSTAT, (long)account["blocked"] },
				{ Res.AI_JSON_VIPRESTR, 0L },
				{ Res.AI_JSON_1POS, 0L },
				{ Res.AI_JSON_BALANC, balance },
				{ Res.SI_JSON_ST, (long)account["cupisState"] },
				{ Res.AI_JSON_OPOSITIONS, 0L },
				{ Res.AI_JSON_CUPISOPERATIONS, 0L }
			};
		}

		private IEnumerable<JObject> AccountRows(string key, JObject account)
		{
			return (State.Data[key] as JArray ?? new JArray()).Cast<JObject>().Where(r => (string)r["login"] == (string)account["login"]);
		}

		#endregion

		#region Account details and documents

		private object AccountDetails(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				var details = (JObject)account["details"];
				var value = new Dictionary<string, object> { { ApiConstants.Attributes.Login, (string)account["login"] } };
				foreach (var field in DetailFields)
				{
					value[field[0]] = ((JValue)details[field[1]]).Value;
				}
				return Ok(new Dictionary<string, object>
				{
					{ ApiConstants.Attributes.AccountDetails, value },
					{ ApiConstants.Attributes.Info, State.Data["countries"] },
					{ ApiConstants.Attributes.MoreInfo, State.Data["documentTypes"] }
				});
			}
		}

		/// <summary>
		/// Changes the details the form sends, and the password when a new one comes; the current
		/// password must match, and a new one its confirmation.
		/// </summary>
		private object SetAccountDetails(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				var errors = new Dictionary<string, object>();
				string newPassword = request[Constants.CONTROLLER_API_METHOD_PARAM_NEW_PASSWORD];
				if (request[Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD] != (string)account["password"])
				{
					errors[Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD] = "Wrong password";
				}
				if (newPassword != request[Constants.CONTROLLER_API_METHOD_PARAM_CONFIRM_PASSWORD])
				{
					errors[Constants.CONTROLLER_API_METHOD_PARAM_CONFIRM_PASSWORD] = "The passwords differ";
				}
				if (errors.Count > 0)
				{
					return Ok(new Dictionary<string, object> { { ApiConstants.Attributes.Status, (long)AuthorizationManager.SendAccountDetailsCompletedEventArgs.StatusEnum.Fail }, { ApiConstants.Attributes.Message, errors } });
				}
				var details = (JObject)account["details"];
				foreach (var field in DetailFields.Select(f => f[1]).Where(f => request[f] != null))
				{
					details[field] = details[field].Type == JTokenType.Integer ? new JValue(long.Parse(request[field])) : new JValue(request[field]);
				}
				if (!string.IsNullOrEmpty(newPassword))
				{
					account["password"] = newPassword;
				}
				State.Changed();
				return Ok(new Dictionary<string, object> { { ApiConstants.Attributes.Status, (long)AuthorizationManager.SendAccountDetailsCompletedEventArgs.StatusEnum.Ok } });
			}
		}

		/// <summary>
		/// The documents form: its id (the account's upload id must come with the request), the
		/// countries and the document types.
		/// </summary>
		private object AccountDocuments(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				if (request["upl"] != (string)account["upl"])
				{
					throw new ApiException(404, "No such documents form");
				}
				return Ok(new Dictionary<string, object>
				{
					{ R.String.jsonAttributeIsCountryId, (long)account["id"] },
					{ R.String.jsonAttributeCommentsValues, State.Data["countries"] },
					{ R.String.jsonAttributeDocTypesValues, State.Data["documentTypes"] }
				});
			}
		}

		/// <summary>
		/// Takes the documents the form sends: the names and document fields, and the images' names;
		/// the password must match.
		/// </summary>
		private object SetAccountDocuments(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				if (request["upl"] != (string)account["upl"] || request[Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_UID] != (string)account["id"])
				{
					throw new ApiException(404, "No such documents form");
				}
				if (request[Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD] != (string)account["password"])
				{
					return Ok(new Dictionary<string, object>
					{
						{ R.String.jsonAttributeStatus, (long)AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs.StatusEnum.Fail },
						{ R.String.jsonAttributeErrors, new Dictionary<string, object> { { Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD, "Wrong password" } } }
					});
				}
				var documents = new JObject(request.Parameters.Where(p => p.Key != Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD).Select(p => new JProperty(p.Key, p.Value)));
				documents["images"] = new JArray(request.Files.Select(f => f.FileName));
				account["documents"] = documents;
				State.Changed();
				return Ok(new Dictionary<string, object> { { R.String.jsonAttributeStatus, (long)AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs.StatusEnum.Ok } });
			}
		}

		#endregion

		#region Paypass

		/// <summary>
		/// Creating (GET) or resetting (RESET) the payment password, in the statuses that allow it; a
		/// reset completes a day later.
		/// </summary>
		private object Paypass(ApiRequest request, AuthorizationManager.PaypassStatus next, params AuthorizationManager.PaypassStatus[] allowed)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				var status = (AuthorizationManager.PaypassStatus)(long)account["paypass"];
				if (!allowed.Contains(status))
				{
					throw new ApiException(5, "Not allowed in paypass status " + status);
				}
				account["paypass"] = (long)next;
				account["paypassReset"] = DateTime.Now.AddDays(1).ToString(LibraryStrings.TimeToStringFormat_ddMMyyyyHHmmss, CultureInfo.InvariantCulture);
				State.Changed();
				string message = next == AuthorizationManager.PaypassStatus.ResetPending ? "The payment password is reset on " + account["paypassReset"] : "The payment password is sent to " + account["details"][Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE];
				return Ok(new Dictionary<string, object> { { LibraryStrings.Json_activity, (long)next }, { LibraryStrings.Json_key, message } });
			}
		}

		private object CheckPaypass(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = SessionAccount(request);
				string reset = (string)account["paypassReset"] ?? DateTime.Now.ToString(LibraryStrings.TimeToStringFormat_ddMMyyyyHHmmss, CultureInfo.InvariantCulture);
				if ((long)account["paypass"] == (long)AuthorizationManager.PaypassStatus.ResetPending
					&& DateTime.ParseExact(reset, LibraryStrings.TimeToStringFormat_ddMMyyyyHHmmss, CultureInfo.InvariantCulture) <= DateTime.Now)
				{
					account["paypass"] = (long)AuthorizationManager.PaypassStatus.ResetCompleted;
				}
				return Ok(new Dictionary<string, object> { { LibraryStrings.Json_activity, (long)account["paypass"] }, { LibraryStrings.Json_date, reset } });
			}
		}

		#endregion

		#region Forms and pages

		/// <summary>
		/// The registration form; a registration id the request brings goes in as a hidden field.
		/// </summary>
		private object RegistrationForm(ApiRequest request)
		{
			var form = (JObject)State.Data["registrationForm"].DeepClone();
			form["SubmitUrl"] = RegisterPath;
			if (request["reg_uid"] != null)
			{
				var item = new JObject { { "Type", "hidden" }, { "Param", "reg_uid" }, { "DefaultValue", request.Long("reg_uid") } };
				((JArray)form["Rows"]).Add(new JObject { { "Items", new JArray(item) } });
			}
			return Ok(form);
		}

		/// <summary>
		/// A registration: every field of the form given, a login no account has and the rules accepted, else
		/// the fields' messages; a new account without money (the data's "newAccount"), which can then sign in.
		/// </summary>
		private object Register(ApiRequest request)
		{
			lock (State.Lock)
			{
				var form = State.Data["registrationForm"];
				string prefix = (string)form["Prefix"] + ".";
				var errors = new Dictionary<string, object>();
				foreach (var param in form.SelectTokens("Rows[*].Items[*].Param").Select(p => (string)p).Where(p => string.IsNullOrEmpty(request[prefix + p])))
				{
					errors[param] = "Required";
				}
				string login = request[prefix + "login"];
				if (login != null && AccountByLogin(login) != null)
				{
					errors["login"] = "The login is taken";
				}
				if (request[prefix + "rules"] != bool.TrueString)
				{
					errors["rules"] = "Accept the rules";
				}
				if (errors.Count > 0)
				{
					return Ok(new Dictionary<string, object> { { "validationParams", errors } });
				}
				var account = (JObject)State.Data["newAccount"].DeepClone();
				long id = State.Data["accounts"].Max(a => (long)a["id"]) + 1;
				account["login"] = login;
				account["password"] = request[prefix + "password"];
				account["id"] = id;
				account["currency"] = request[prefix + "currency"];
				account["upl"] = "docs-" + id;
				account["details"][Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_EMAIL] = request[prefix + "email"];
				account["details"][Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE] = request[prefix + "phone"];
				((JArray)State.Data["accounts"]).Add(account);
				State.Changed();
				return Ok(null);
			}
		}

		/// <summary>
		/// A page of the additional menu: by its name (?page=, the text and the title) or as HTML
		/// content (ContentId=).
		/// </summary>
		private object AdditionalMenuPage(ApiRequest request)
		{
			var page = State.Data["additionalMenu"][request["ContentId"] ?? request["page"] ?? ""];
			if (page == null)
			{
				throw new ApiException(404, "No such page");
			}
			if (request["ContentId"] != null)
			{
				return Ok(new Dictionary<string, object> { { WebSocketResponseFields.html, (string)page["html"] }, { WebSocketResponseFields.title, (string)page["title"] } });
			}
			return Ok(new Dictionary<string, object> { { LibraryStrings.Json_id, (string)page["html"] }, { LibraryStrings.Json_description, (string)page["title"] } });
		}

		#endregion

		#region Settings, version, region, error reports

		/// <summary>
		/// The settings of the session's account, or the guests' without one; only what changed after
		/// the modify date the app has.
		/// </summary>
		private object UserSettings(ApiRequest request)
		{
			lock (State.Lock)
			{
				var settings = request.Token == null ? (JObject)State.Data["userSettings"] : (JObject)SessionAccount(request)["settings"];
				long md = (long)settings["md"];
				var reply = new Dictionary<string, object> { { global::i.a(19694), md } };
				if (request.Long("md") < md)
				{
					var favorites = (JArray)settings["favorites"];
					reply[global::i.a(19157)] = Enumerable.Range(0, FavoriteReplyKeys.Length).ToDictionary(n => FavoriteReplyKeys[n], n => (object)(double)favorites[n]);
				}
				return Ok(reply);
			}
		}

		/// <summary>
		/// Stores the favourite stakes the app sends ("Settings.value", a JSON object).
		/// </summary>
		private object UpdateUserSettings(ApiRequest request)
		{
			lock (State.Lock)
			{
				var settings = (JObject)SessionAccount(request)["settings"];
				var sent = JObject.Parse(request["Settings.value"] ?? "{}");
				if (FavoriteSentKeys.Any(k => sent[k] == null || sent[k].Type == JTokenType.Null))
				{
					return Ok(new Dictionary<string, object> { { global::i.a(19744), (long)SettingsManager.UpdateUserSettingEventArgs.UpdateStatus.Error }, { global::i.a(19696), "The favourite stakes are missing" } });
				}
				State.Changed();
				settings["favorites"] = new JArray(FavoriteSentKeys.Select(k => (double)sent[k]));
				settings["md"] = State.ModifyDate;
				return Ok(new Dictionary<string, object> { { global::i.a(19744), (long)SettingsManager.UpdateUserSettingEventArgs.UpdateStatus.Ok } });
			}
		}

		/// <summary>
		/// The newest version of the app type asked for, encrypted with the app's config cipher.
		/// </summary>
		private object UpdateInfo(ApiRequest request)
		{
			var version = State.Data["version"][request["app_id"] ?? ""];
			if (version == null)
			{
				throw new ApiException(404, "No such application");
			}
			var info = new Dictionary<string, object>
			{
				{ "actual_version", (string)version["actual"] },
				{ "minimal_version", (string)version["minimal"] },
				{ "hash", (string)version["hash"] },
				{ "urls", version["urls"].Select(u => (string)u).ToList() }
			};
			return Ok(new Dictionary<string, object> { { "message", BaseSource.configCihper.Encrypt(JsonConvert.SerializeObject(info)) } });
		}

		/// <summary>
		/// Whether betting is allowed at a position (inside one of the areas) or in a country.
		/// </summary>
		private object RegionAllowed(ApiRequest request)
		{
			var regions = State.Data["regions"];
			bool allowed;
			if (request["country"] != null)
			{
				allowed = regions["countries"].Any(c => (string)c == request["country"]);
			}
			else
			{
				double lat = double.Parse(request["lat"], CultureInfo.InvariantCulture);
				double lon = double.Parse(request["lon"], CultureInfo.InvariantCulture);
				allowed = regions["areas"].Any(a => (double)a["latMin"] <= lat && lat <= (double)a["latMax"] && (double)a["lonMin"] <= lon && lon <= (double)a["lonMax"]);
			}
			return Ok(new Dictionary<string, object> { { global::i.a(31837), allowed } });
		}

		/// <summary>
		/// Keeps an error report's lines ("lines_N[]") in the order they are numbered.
		/// </summary>
		private object ErrorReport(ApiRequest request)
		{
			lock (State.Lock)
			{
				var lines = Enumerable.Range(0, request.Parameters.Count).Select(n => request["lines_" + n + "[]"]).TakeWhile(l => l != null);
				if (State.Data["errorReports"] == null)
				{
					State.Data["errorReports"] = new JArray();
				}
				((JArray)State.Data["errorReports"]).Add(new JArray(lines.Concat(request.Files.Select(f => f.FileName))));
				return Ok(null);
			}
		}

		#endregion
	}
}
