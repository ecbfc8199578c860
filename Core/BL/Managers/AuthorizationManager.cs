/*
 * Wraps several remote calls made through afv as async Task methods, each awaiting a raw
 * ApiCallCompletedEventArgs and handing it to a converter that builds a call-specific result type.
 * Every local converter creates its typed args, copies the shared base fields with CopyBaseArgs,
 * and writes typed fields only when the base result is not an error. OperationCanceledException
 * escapes the converters, while any other exception goes to exceptionHandler with the request
 * type, and the args object is still returned. The two form calls at the end use
 * PaymentSystemsManager's common form parser instead of a local converter.
 */
using Core.BL;
using Core.DL;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public partial class AuthorizationManager
    {
        /// <summary>
        /// Result of CheckTranslationAvailableTask: the shared call status plus one typed field.
        /// </summary>
        public class CheckTranslationAvailableCompletedEventArgs : ApiCallCompletedEventArgs
        {
            public long TestValue { get; set; }
        }


        /// <summary>
        /// The token and arguments go to afv unchanged; the conversion that follows is synchronous
        /// and does not look at the token.
        /// </summary>
        public async Task<CheckTranslationAvailableCompletedEventArgs> CheckTranslationAvailableTask(CancellationToken cancellationToken, string controlVersions, long languageId, long projectId, string whiteLabel)
        {
            ApiCallCompletedEventArgs result = await afv.CheckTranslationAvailable(cancellationToken, controlVersions, languageId, projectId, whiteLabel);
            return ParseCheckTranslationAvailableCompleted(result);
        }

        CheckTranslationAvailableCompletedEventArgs ParseCheckTranslationAvailableCompleted(ApiCallCompletedEventArgs baseArgs)
        {
            var args = new CheckTranslationAvailableCompletedEventArgs();
            // CopyBaseArgs runs before the try, so the error flag and request type are already on
            // args if anything inside the try throws.
            CopyBaseArgs(args, baseArgs);

            // Cancellation is rethrown so it is never reported as an ordinary failure; any other
            // exception is passed to exceptionHandler together with the request type, and the
            // partly filled args is returned rather than null.
            try
            {
                // Typed fields are written only on success; on error the caller gets default typed
                // values alongside the copied error state.
                if (!baseArgs.IsError)
                {
                    args.TestValue = 50;
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                exceptionHandler.HandleException(ex, baseArgs.RequestType);
            }

            return args;
        }

        public class CheckTranslationProcessCompletedEventArgs : ApiCallCompletedEventArgs
        {
            /// <summary>
            /// The numeric values are what goes over the wire, because CheckTranslationProcessTask
            /// casts the status to int, so renumbering a member changes the request.
            /// </summary>
            public enum TranslationWatchStatus
            {
                Completed = 1,
                Continue = 2,
            }

            public TranslationWatchStatus WatchStatus { get; set; }
            public string TranslationId { get; set; }
            public string filename { get; set; }
            public string md5 { get; set; }
        }

        /// <summary>
        /// processStatus is sent as its integer value, for example Continue goes to afv as 2; the
        /// other arguments pass through as given.
        /// </summary>
        public async Task<CheckTranslationProcessCompletedEventArgs> CheckTranslationProcessTask(CancellationToken cancellationToken, string filepath, long languageId, long projectId, CheckTranslationProcessCompletedEventArgs.TranslationWatchStatus processStatus, string translationId, string filename, string md5)
        {
            ApiCallCompletedEventArgs result = await afv.CheckTranslationProcess(cancellationToken, filepath, languageId, projectId, (int)processStatus, translationId, filename, md5);
            return ParseCheckTranslationProcessCompleted(result);
        }

        /// <summary>
        /// Uses the same copy, success check and catch sequence as the other converters in this
        /// class.
        /// </summary>
        CheckTranslationProcessCompletedEventArgs ParseCheckTranslationProcessCompleted(ApiCallCompletedEventArgs baseArgs)
        {
            var args = new CheckTranslationProcessCompletedEventArgs();
            CopyBaseArgs(args, baseArgs);

            try
            {
                if (!baseArgs.IsError)
                {
                   
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                exceptionHandler.HandleException(ex, baseArgs.RequestType);
            }

            return args;
        }

        public class ConfirmDepositCompletedEventArgs : ApiCallCompletedEventArgs
        {
            
        }

        /// <summary>
        /// Needs only the cancellation token; the result carries just the shared call status.
        /// </summary>
        public async Task<ConfirmDepositCompletedEventArgs> ConfirmDepositTask(CancellationToken cancellationToken)
        {
            ApiCallCompletedEventArgs result = await afv.ConfirmDeposit(cancellationToken);
            return ParseConfirmDepositCompleted(result);
        }

        ConfirmDepositCompletedEventArgs ParseConfirmDepositCompleted(ApiCallCompletedEventArgs baseArgs)
        {
            var args = new ConfirmDepositCompletedEventArgs();
            CopyBaseArgs(args, baseArgs);

            try
            {
                if (!baseArgs.IsError)
                {

                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                exceptionHandler.HandleException(ex, baseArgs.RequestType);
            }

            return args;
        }

        public class GetAccountDocsDetailsCompletedEventArgs : ApiCallCompletedEventArgs
        {
            public int TestValue { get; set; }
        }

        /// <summary>
        /// Both ids are forwarded as strings without parsing, and the raw result is converted by
        /// ParseGetAccountDocFormCompleted.
        /// </summary>
        public async Task<GetAccountDocsDetailsCompletedEventArgs> GetAccountDocsDetailsTask(CancellationToken cancellationToken, string documentTypeId, string documentId)
        {
            ApiCallCompletedEventArgs result = await afv.GetAccountDocsDetailsTask(cancellationToken, documentTypeId, documentId);
            return ParseGetAccountDocFormCompleted(result);
        }

        GetAccountDocsDetailsCompletedEventArgs ParseGetAccountDocFormCompleted(ApiCallCompletedEventArgs baseArgs)
        {
            var args = new GetAccountDocsDetailsCompletedEventArgs();
            CopyBaseArgs(args, baseArgs);
            try
            {
                if (!baseArgs.IsError)
                {
                    args.TestValue = 50;
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                exceptionHandler.HandleException(ex, baseArgs.RequestType);
            }

            return args;
        }
        public class SendAccountDetailsCompletedEventArgs : ApiCallCompletedEventArgs
        {
            public long Value { get; set; }
        }

        /// <summary>
        /// details, documentType and senddocuments are forwarded to afv unchanged.
        /// </summary>
        public async Task<SendAccountDetailsCompletedEventArgs> SendAccountDetailsTask(CancellationToken cancellationToken, string documentId, AccountDetails details, string documentType, string senddocuments)
        {
            ApiCallCompletedEventArgs result = await afv.SendAccountDetailsTask(cancellationToken, documentId, details, documentType, senddocuments);
            return ParseSendAccountDetailsCompleted(result);
        }

        /// <summary>
        /// Converts the raw send result with the same sequence: copy base fields, set Value only
        /// when IsError is false, report non-cancellation exceptions.
        /// </summary>
        SendAccountDetailsCompletedEventArgs ParseSendAccountDetailsCompleted(ApiCallCompletedEventArgs baseArgs)
        {
            var args = new SendAccountDetailsCompletedEventArgs();
            CopyBaseArgs(args, baseArgs);
            try
            {
                if (!baseArgs.IsError)
                {
                    args.Value = 20;
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                exceptionHandler.HandleException(ex, baseArgs.RequestType);
            }

            return args;
        }

        /// <summary>
        /// Both PIN strings are forwarded as given; conversion is delegated to the static
        /// PaymentSystemsManager.ParseCommonFormCompleted, so the result type is shared with the
        /// payment form calls.
        /// </summary>
        public async Task<PaymentSystemsManager.CommonGetFormCompletedEventArgs> GetChangePinTask(CancellationToken cancellationToken, int languageId, string current, string newPin)
        {
            ApiCallCompletedEventArgs result = await afv.GetChangePinFormTask(cancellationToken, languageId, current, newPin);
            return PaymentSystemsManager.ParseCommonFormCompleted(result);
        }


        /// <summary>
        /// Unlike the other methods, id comes before the cancellation token; a null id is forwarded
        /// to afv as is.
        /// </summary>
        public async Task<PaymentSystemsManager.CommonGetFormCompletedEventArgs> GetRegistrationFormTask(long? id, CancellationToken cancellationToken)
        {
            ApiCallCompletedEventArgs result = await afv.GetRegistrationFormTask(id, cancellationToken);
            return PaymentSystemsManager.ParseCommonFormCompleted(result);
        }
    }
}
