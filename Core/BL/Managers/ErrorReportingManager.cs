/*
 * Sends error reports to one server path through the shared BaseSource instance, either as text
 * lines packed into form parameters or as a list of file paths given to the post request. Both
 * methods build the same URL from BaseSource.BaseUrl and report success only as the absence of an
 * Error on the response.
 */
using Core.DL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Core.BL.Managers
{
    public static class ErrorReportingManager
    {
        #region Static members

        /// <summary>
        /// API path for sending error reports
        /// </summary>
        internal const string API_Path_SendErrorReport = "/live/report";

        #endregion

        static ErrorReportingManager()
        {
        }

        #region API

        public static async Task<bool> SendErrorReport(CancellationToken token, params string[] sReport)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < sReport.Length; i++)
            {
                // Each line gets its own indexed key, so three lines become lines_0[], lines_1[]
                // and lines_2[]; an empty array still posts, with no parameters.
                parameters.Add( new KeyValuePair<string, string>("lines_" + i.ToString() + "[]", sReport[i]));
            }
            var error = (await BaseSource.GetInstance().PostApiRequestTask(BaseSource.BaseUrl + API_Path_SendErrorReport, parameters, token)).Error;

            return error == null;

        }


        public static async Task<bool> SendErrorReportFiles(CancellationToken token, params string[] files)
        {

            var fs = files.ToList();
            // The form parameters are null here and the paths travel as the last argument instead.
            var error = (await BaseSource.GetInstance().PostApiRequestTask(BaseSource.BaseUrl + API_Path_SendErrorReport, null, token, fs)).Error;

            return error == null;

        }


        #endregion
    }
}
