/*
 * Fetches the lists of servers, websocket servers and strings, first from the API with the escaped
 * authorization token, and failing that from the CoreSources URLs tried in shuffled order until
 * one parses. getSourcesAllowed and getSourcesSemaphore keep calls from overlapping, and both are
 * restored in finally blocks. The success field is false while a fetch runs and set to true
 * whenever GetSources exits. ParseApiResponse turns a JSON body into ApiCallCompletedEventArgs and
 * reports the stage at which parsing failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Core.BL;
using Core.DAL;

using fastJSON;

namespace Core.DL
{
	/// <remarks>class BaseSource</remarks>
	public partial class BaseSource
	{
		public async Task GetSources(CancellationToken cancellationToken)
		{
			try
			{
				// A call made while another is running returns at once instead of queueing,
				// because the flag is cleared before the semaphore is awaited.
				if (getSourcesAllowed == false)
					return;

				getSourcesAllowed = false;
				try
				{
					await getSourcesSemaphore.WaitAsync(cancellationToken);
				}
				catch
				{
					// If the wait is cancelled, the flag is restored so that later calls are not
					// skipped.
					getSourcesAllowed = true;
					throw;
				}

				// Stays false when a fetch succeeds but UpdateSources reports nothing new, so
				// SourcesSyncronized is raised only on real changes.
				var gettingSourcesIsSuccessed = false;
				try
				{
					success = false;
					var uri = $"{API_METHOD_GET_SOURCES}?accessToken={Uri.EscapeDataString(Core.BL.Managers.AuthorizationManager.AuthorizationToken)}";

					var responseEntity = await GetApiRequestTask(uri, cancellationToken);
					if ((responseEntity != null) && (responseEntity.Error == null))
					{
						var responseGetSources = ParseGetSourcesCompleted(responseEntity);
						if ((responseGetSources != null) && (responseGetSources.Error == null))
						{
							gettingSourcesIsSuccessed = UpdateSources(responseGetSources.Sources);
							success = true;
						}
					}

					// The fallback runs when the API request, its envelope or its source parsing
					// gave null or an error.
					if (success == false)
					{
						var httpClientHandler = new HttpClientHandler {Proxy = WebProxy, UseProxy = WebProxy != null, UseCookies = false};
						using (var client = new HttpClient(httpClientHandler)
						{
							Timeout = new TimeSpan(0, 0, 10)
						})
						{
							client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(new ProductHeaderValue(UserAgent)));

							// The first URL whose body parses to a non-null result is used, and
							// the loop stops there.
							foreach (var source in ShuffleList(CoreSources.ToList()))
							{
								var sources = await GetSources_StringFromUrl(source, client, cancellationToken);
								if (sources != null)
								{
									gettingSourcesIsSuccessed = UpdateSources(sources);
									success = true;
									break;
								}
							}
						}
					}

					// The handler is invoked with a null sender and null arguments.
					if (gettingSourcesIsSuccessed)
						sourcesSynchronizedHandler?.Invoke(null, null);
				}
				catch (Exception)
				{
				}
				finally
				{
					getSourcesAllowed = true;
					getSourcesSemaphore.Release();
				}
			}
			finally
			{
				success = true;
			}
		}

		private static async Task<Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>>> GetSources_StringFromUrl(string url, HttpClient httpClient, CancellationToken cancellationToken)
		{
			try
			{
				using (var response = await httpClient.GetAsync(url, cancellationToken))
				{
					// A cancelled request returns null, the same as a failed one, so the caller
					// moves on to the next URL.
					if (cancellationToken.IsCancellationRequested)
						return null;

					if (response == null)
						return null;

					// A non-success status throws here and ends in the catch that returns null.
					response.EnsureSuccessStatusCode();

					using (var httpContent = response.Content)
					{
						var body = await httpContent.ReadAsStringAsync();

						return ParseCryptedSources(body);
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal static async Task<ApiCallCompletedEventArgs> ParseApiResponse(string bodyString, string methodName, string repeatUri, string logId)
		{
			var errorCode = ParseErrorCodes.GeneralError;
			var actionCode = APIActionCodes.NoAction;
			try
			{
				// errorCode is advanced before each stage so the catch can report where parsing
				// stopped. For example, a body that is not JSON reports JsonError, and an
				// exception during the envelope checks or later steps reports EnvelopeError.
				errorCode = ParseErrorCodes.JsonError;
				var body = await Task<Dictionary<string, object>>.Factory.StartNew(() => JSON.Parse(bodyString) as Dictionary<string, object>);

				errorCode = ParseErrorCodes.EnvelopeError;
				DAL.BaseParser.CheckAttribute(body, "Value", typeof(Dictionary<string, object>), methodName);
				DAL.BaseParser.CheckAttribute(body, "Success", typeof(bool), methodName);
				if(DAL.BaseParser.HasOptionalAttribute(body, "ActionCode", typeof(long), methodName))
					try
					{
						// If the cast to the enum throws, NoAction is used rather than failing the
						// whole parse.
						actionCode = (APIActionCodes)(long)body["ActionCode"];
					}
					catch (Exception)
					{
						actionCode = APIActionCodes.NoAction;
					}

				var value = body["Value"] as Dictionary<string, object>;
				// When Success is false, Value must hold ErrorCode and Description, which become
				// an API CallError, and Value is still returned with it.
				if (!(bool)body["Success"])
				{
					DAL.BaseParser.CheckAttribute(value, "ErrorCode", typeof(long), methodName);
					DAL.BaseParser.CheckAttribute(value, "Description", typeof(string), methodName);

					var errorCode2 = (long)value["ErrorCode"];
					var callError = new CallError(CallError.ErrorTypes.API, (long)value["ErrorCode"], methodName, Convert.ToString(value["Description"]), repeatUri, logId);

					// Only error code 600 raises ApiErrorReceived.
					if(ApiErrorReceived != null && errorCode2 == 600)
						ApiErrorReceived(null, null);

					return new ApiCallCompletedEventArgs(value, callError, actionCode);
				}

				return new ApiCallCompletedEventArgs(value, methodName, actionCode);
			}
			catch (Exception exception)
			{
				// The stage code and the exception message with its stack trace become a Parse
				// CallError, and the value is null.
				return new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.Parse, (int)errorCode, methodName, exception.Message + @" at " + exception.StackTrace, repeatUri, logId), actionCode);
			}
		}
	}
}
