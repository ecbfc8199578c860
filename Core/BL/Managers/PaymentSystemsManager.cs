/*
 * Sits between callers and the data-layer payment calls, reached through the
 * PaymentSystemsManagerDal alias. Most methods refuse early with a BL-type CallError when the user
 * is not authorized, then pass the authorization token to the data layer. Any error that comes
 * back is handed to AuthorizationManager.CheckAuthorizationError. The only shared state is
 * WithdrawalOpsLimit: it is set from NextOperationDelay after a successful withdrawal submit or
 * withdrawal-systems listing, and reset when authorization is lost. The nested classes carry each
 * call's reply and error.
 */
using Core.DAL;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using PaymentSystemsManagerDal = Core.DAL.PaymentSystemsManager;

namespace Core.BL.Managers
{
    public static class PaymentSystemsManager
    {
        /// <summary>
        /// Local time computed as DateTime.Now plus NextOperationDelay seconds. With a delay of 30
        /// at time T it becomes T + 30 s. DateTime.MinValue is the reset value.
        /// </summary>
        public static DateTime WithdrawalOpsLimit = DateTime.MinValue;
        
        /// <summary>
        /// Runs once, before the class is first used, so the reset on loss of authorization only
        /// exists from then on. The handler is never detached.
        /// </summary>
        static PaymentSystemsManager()
        {
            AuthorizationManager.AuthorizationChanged += (authorized) =>
            {
                if (!authorized)
                {
                    WithdrawalOpsLimit = DateTime.MinValue;
                }
            };
        }
        
        /// <summary>
        /// When AuthNeeded is false, null is passed instead of a token and the authorization check
        /// is skipped. An unauthorized call returns Succeeded = false with a BL error and never
        /// reaches the data layer.
        /// </summary>
        public static async Task<CommonMakeOperationEventArgs> SubmitFormTaskAsync(CancellationToken token, string sLangIso3, CommonForm form, bool AuthNeeded, OperationTypeEnum OperationType)
        {
            if (AuthNeeded && !AuthorizationManager.IsAuthorized)
            {
                return new CommonMakeOperationEventArgs(false, null, null, null, new CallError(CallError.ErrorTypes.BL));
            }

            var res = await PaymentSystemsManagerDal.SubmitFormTaskAsync(token, sLangIso3, form, AuthNeeded ? AuthorizationManager.AuthorizationToken : null);
            var noError = (res.Error == null);
            if (!noError)
            {
                AuthorizationManager.CheckAuthorizationError(res.Error);
            }
            else
            {
                // Only Withdraw operations move the limit. Deposit and Common submits leave it
                // untouched, even on success.
                if (OperationType == OperationTypeEnum.Withdraw)
                {
                    // A delay of 0 sets the limit to the current moment. Negative values would
                    // place it in the past.
                    WithdrawalOpsLimit = DateTime.Now.AddSeconds(res.NextOperationDelay);
                }
            }
            return res;
        }

        /// <summary>
        /// Follows the same gate and error handling as SubmitFormTaskAsync but never changes
        /// WithdrawalOpsLimit.
        /// </summary>
        public static async Task<GetSmsOperationEventArgs> GetSmsCodeTaskAsync(CancellationToken token, string currentLanguage, CommonForm commonForm, bool AuthNeeded, OperationTypeEnum common)
        {
            if (AuthNeeded && !AuthorizationManager.IsAuthorized)
            {
                return new GetSmsOperationEventArgs(false, null, new CallError(CallError.ErrorTypes.BL));
            }

            var res = await PaymentSystemsManagerDal.TryGetSmsTask(token, currentLanguage, commonForm, AuthNeeded ? AuthorizationManager.AuthorizationToken : null);
            if (res.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(res.Error);
            }
            return res;
        }
        
        /// <summary>
        /// Dispatches on operation type. For Common it returns null rather than an error result, so
        /// callers must check for null. Results come back typed as the base class, so
        /// withdrawal-only fields need a cast.
        /// </summary>
        public static async Task<GetAvailablePaymentSystemsCompletedEventArgs> GetAvailablePaymentSystemsTaskAsync(CancellationToken token, OperationTypeEnum operationType, string sLangIso3)
        {
            GetAvailablePaymentSystemsCompletedEventArgs res = null;
            if (operationType == OperationTypeEnum.Deposit)
            {
                res = await GetAvailableDepositSystemsTaskAsync(token, sLangIso3);
            }
            else if (operationType == OperationTypeEnum.Withdraw)
            {
                res = await GetAvailableWithdrawSystemsTaskAsync(token, sLangIso3);
            }
            else
            {
                return null;
            }
            return res;
        }
        
        /// <summary>
        /// Needs no authorization. On success it copies the new image into captchaItem and stores
        /// Crypt under "CryptedValue" in HiddenParams. On error the item is left as it was.
        /// </summary>
        public static async Task<RefreshCaptchaEventArgs> RefreshCaptchaTaskAsync(CancellationToken token, string sLangIso3, CommonForm.CaptchaInputItem captchaItem)
        {
            var res = await PaymentSystemsManagerDal.RefreshCaptchaTaskAsync(token, sLangIso3);
            if (res.Error == null)
            {
                captchaItem.ImageBase64 = res.ImageBase64;
                // Checking first avoids the exception Dictionary.Add throws for an existing key. A
                // repeated refresh therefore overwrites the old value.
                if (captchaItem.HiddenParams.ContainsKey("CryptedValue"))
                {
                    captchaItem.HiddenParams["CryptedValue"] = res.Crypt;
                }
                else
                {
                    captchaItem.HiddenParams.Add("CryptedValue", res.Crypt);
                }
            }
            return res;
        }
        
        /// <summary>
        /// Same request as the overload above, without touching any form item.
        /// </summary>
        public static async Task<RefreshCaptchaEventArgs> RefreshCaptchaTaskAsync(CancellationToken token, string sLangIso3)
        {
            var res = await PaymentSystemsManagerDal.RefreshCaptchaTaskAsync(token, sLangIso3);
            return res;
        }
                
        /// <summary>
        /// Always requires authorization, unlike the form and SMS calls, which make it optional.
        /// </summary>
        public static async Task<GetAvailableDepositSystemsCompletedEventArgs> GetAvailableDepositSystemsTaskAsync(CancellationToken token, string sLangIso3)
        {
            if (!AuthorizationManager.IsAuthorized)
            {
                return new GetAvailableDepositSystemsCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL));
            }

            var res = await PaymentSystemsManagerDal.GetAvailableDepositSystemsTaskAsync(token, sLangIso3, AuthorizationManager.AuthorizationToken);
            if (res.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(res.Error);
            }
            return res;
        }
        
        public static async Task<GetAvailableWithdrawSystemsCompletedEventArgs> GetAvailableWithdrawSystemsTaskAsync(CancellationToken token, string sLangIso3)
        {
            if (!AuthorizationManager.IsAuthorized)
            {
                return new GetAvailableWithdrawSystemsCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL));
            }

            var res = await PaymentSystemsManagerDal.GetAvailableWithdrawSystemsTaskAsync(token, sLangIso3, AuthorizationManager.AuthorizationToken);
            if (res.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(res.Error);
            }
            else
            {
                // Listing withdrawal systems also refreshes the limit, so it can change without
                // any withdrawal being submitted.
                WithdrawalOpsLimit = DateTime.Now.AddSeconds(res.NextOperationDelay);
            }
            return res;
        }

        /// <summary>
        /// Only paymentSystem.Id is sent. A null paymentSystem throws after the authorization check
        /// and before any request.
        /// </summary>
        public static async Task<CommonGetFormCompletedEventArgs> GetPaymentFormTaskAsync(CancellationToken token, string sLangIso3, CommonPaymentSystem paymentSystem, OperationTypeEnum operation)
        {
            if (!AuthorizationManager.IsAuthorized)
            {
                return new CommonGetFormCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL));
            }

            var res = await PaymentSystemsManagerDal.GetPaymentFormTaskAsync(token, sLangIso3, paymentSystem.Id, operation, AuthorizationManager.AuthorizationToken);
            if (res.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(res.Error);
            }
            return res;
        }

        /// <summary>
        /// Result of an SMS code request. ErrorMessage is a single text, unlike the per-key
        /// messages of a submit.
        /// </summary>
        public class GetSmsOperationEventArgs : BaseApiCallCompletedEventArgs
        {
            public bool Succeeded;
            public string ErrorMessage;
            public GetSmsOperationEventArgs(bool succeeded, string message, CallError error):base(error)
            {
                this.Succeeded = succeeded;
                this.ErrorMessage = message;
            }
        }
        
        /// <summary>
        /// The constructor does not set NextOperationDelay, so it is 0 unless assigned afterwards.
        /// The early-return failure in SubmitFormTaskAsync therefore carries 0.
        /// </summary>
        public class CommonMakeOperationEventArgs : BaseApiCallCompletedEventArgs
        {
            public bool Succeeded;
            /// <summary>
            /// Error texts keyed by string.
            /// </summary>
            public Dictionary<string, string> ErrorMessages;
            public Int64 NextOperationDelay;
            public string GatewayUrl;
            /// <summary>
            /// A follow-up form returned by a submit, wrapped with its own error field.
            /// </summary>
            public CommonGetFormCompletedEventArgs NextForm;
            public CommonMakeOperationEventArgs(bool succeeded, Dictionary<string, string> messages, CommonGetFormCompletedEventArgs nextForm, string gatewayUrl, CallError error):base(error)
            {
                this.Succeeded = succeeded;
                this.ErrorMessages = messages;
                this.NextForm = nextForm;
                this.GatewayUrl = gatewayUrl;
            }
        }
        
        public class CommonGetFormCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public CommonForm PaymentForm;
            public CommonGetFormCompletedEventArgs(CommonForm paymentForm, CallError error):base(error)
            {
                this.PaymentForm = paymentForm;
            }
        }
        
        /// <summary>
        /// Base for both listing results. Reply maps string keys to payment systems and is null in
        /// the BL-error results built here.
        /// </summary>
        public class GetAvailablePaymentSystemsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Dictionary<string, CommonPaymentSystem> Reply;
            public GetAvailablePaymentSystemsCompletedEventArgs(Dictionary<string, CommonPaymentSystem> items, CallError error) : base(error)
            {
                this.Reply = items;
            }
        }
        
        /// <summary>
        /// Common selects neither deposit nor withdrawal handling: the listing dispatcher returns
        /// null and submit leaves the limit alone.
        /// </summary>
        public enum OperationTypeEnum
        {
            Common,
            Deposit,
            Withdraw
        }
        
        /// <summary>
        /// Adds no members. It exists so deposit listings have their own type.
        /// </summary>
        public class GetAvailableDepositSystemsCompletedEventArgs : GetAvailablePaymentSystemsCompletedEventArgs
        {
            public GetAvailableDepositSystemsCompletedEventArgs(Dictionary<string, CommonPaymentSystem> items, CallError error) : base(items, error)
            {
                
            }
        }
        
        /// <summary>
        /// Message and NextOperationDelay are not set by the constructor and must be filled after
        /// construction. NextOperationDelay defaults to 0.
        /// </summary>
        public class GetAvailableWithdrawSystemsCompletedEventArgs : GetAvailablePaymentSystemsCompletedEventArgs
        {
            public string Message;
            public Int64 NextOperationDelay;
            public GetAvailableWithdrawSystemsCompletedEventArgs(Dictionary<string, CommonPaymentSystem> items, CallError error) : base(items, error)
            {
                
            }
        }
        
        /// <summary>
        /// The constructor takes only the error. ImageBase64 and Crypt are assigned afterwards
        /// through the properties, and RefreshCaptchaTaskAsync reads them only when Error is null.
        /// </summary>
        public class RefreshCaptchaEventArgs : BaseApiCallCompletedEventArgs
        {
            private string imageBase64;

            public string ImageBase64
            {
                get
                {
                    return imageBase64;
                }
                set
                {
                    imageBase64 = value;
                }
            }

            private string crypt;

            public string Crypt
            {
                get
                {
                    return crypt;
                }
                set
                {
                    crypt = value;
                }
            }

            public RefreshCaptchaEventArgs(CallError error) : base(error)
            {
            }
        }
    }
}
