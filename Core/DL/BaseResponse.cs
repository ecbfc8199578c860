/*
 * Carries an API call's outcome as a status code and message, falling back to a generic error when
 * built without arguments.
 */
namespace Core.DL
{
    internal class BaseResponse
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, so Error is 0 and Ok is 1; ToString
        /// prints these numbers, not the names.
        /// </summary>
        public enum StatusCode
        {
            Error,
            Ok,
            InvalidData,
            NotAuthorized,
            Cancelled
        }
        private StatusCode status;

        public StatusCode Status { get { return status; } }

        private string message;
        /* Constructors */
        public BaseResponse() : base()
        {
            // The parameterless constructor reports Error, never Ok.
            status = StatusCode.Error;
            message = "Unexpected error";
        }
        public BaseResponse(StatusCode status, string message) : base()
        {
            this.status = status;
            this.message = message;
        }
        /* Methods */
        public override string ToString()
        {
            return string.Format("BaseResponse{{status: {0}, message: {1} }}", (int)status, message);
        }
    }
}
