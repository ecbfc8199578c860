/*
 * Feeds raw JSON replies to BaseSource.ParseApiResponse and checks how it reads the envelope of
 * Success, Value and ActionCode. A success exposes Value as Reply. A failure turns Value's
 * ErrorCode and Description into an API error. A reply without the envelope is a parse error.
 */
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using Xunit;

namespace Tests.Core
{
	public class ResponseEnvelopeTests
	{
		[Fact]
		public async Task SuccessfulReplyCarriesItsValue()
		{
			var args = await BaseSource.ParseApiResponse("{\"Success\":true,\"Value\":{\"balance\":12.5},\"ActionCode\":0}", "account", "https://host/d/account", null);

			Assert.Null(args.Error);
			Assert.Equal(12.5, args.Reply["balance"]);
			Assert.Equal(APIActionCodes.NoAction, args.ApiAction);
		}

		[Fact]
		public async Task FailedReplyCarriesTheApiErrorAndTheAction()
		{
			// ActionCode 2 is read as SwitchToNextIp, even though the call failed.
			var args = await BaseSource.ParseApiResponse("{\"Success\":false,\"Value\":{\"ErrorCode\":566,\"Description\":\"unavailable\"},\"ActionCode\":2}", "account", "https://host/d/account", null);

			Assert.Equal(CallError.ErrorTypes.API, args.Error.ErrorType);
			Assert.Equal(566, args.Error.Code);
			Assert.Equal("unavailable", args.Error.Message);
			Assert.Equal(APIActionCodes.SwitchToNextIp, args.ApiAction);
		}

		[Fact]
		public async Task ReplyWithoutEnvelopeIsAParseError()
		{
			// A bare value without Success and Value fails with EnvelopeError, not as an API
			// error.
			var args = await BaseSource.ParseApiResponse("{\"balance\":12.5}", "account", "https://host/d/account", null);

			Assert.Equal(CallError.ErrorTypes.Parse, args.Error.ErrorType);
			Assert.Equal((long)ParseErrorCodes.EnvelopeError, args.Error.Code);
		}
	}
}
