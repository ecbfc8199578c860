using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.BL.Models;
using Core.DAL.Local;
using Core.DAL.Web;
using Core.DL;
using Exception = System.Exception;

#if XAMARIN
using XCore.DAL;
#endif
#if UNITY
using ZCore.DAL;
#endif

namespace Core.DAL
{
    public partial class AuthorizationManager
    {
        ///<summary>
        ///Obtains a Token to make authorized calls
        ///</summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.GetTokenCompletedEventArgs> GetTokenAsync(
                        CancellationToken cancellationToken, string appToken, string login, string password, int mobileVersion)
        {
            ApiCallCompletedEventArgs e = await _me._webService.GetTokenTask(cancellationToken, login, password, appToken, mobileVersion);
            return _me.FormGetTokenCompletedEventArgs(e);
        }

        ///<summary>
        ///Obtains info about any menu page 
        ///</summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.GetAdditionalMenuPageCompletedEventArgs> GetAdditionalMenuPageAsync(
                                        CancellationToken cancellationToken, string aCaption, string language)
        {
            ApiCallCompletedEventArgs e = await _me._webService.GetAdditionaMenuPageTask(cancellationToken, aCaption, language);
            return _me.FormGetAdditionalMenuPageCompletedEventArgs(e);
        }

        ///<summary>
        ///Obtains info menu page 
        ///</summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.GetAdditionalMenuContentCompletedEventArgs> GetAdditionalMenuContentAsync(
                                          CancellationToken cancellationToken, string language)
        {
            ApiCallCompletedEventArgs e = await _me._webService.GetAdditionalMenuContentTask(cancellationToken, language);
            return _me.FormGetAdditionalMenuContentCompletedEventArgs(e);
        }

        /// <summary>
        /// Проверка, включен ли пер пейпасса
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.CheckPaypassStatusCompletedEventArgs> CheckPaypassStatusAsync(
                                CancellationToken cancellationToken, string aPassKey, string isTotoSwitcher)
        {
            ApiCallCompletedEventArgs e = await _me._webService.CheckPaypassStatusTask(cancellationToken, aPassKey, isTotoSwitcher);
            return _me.CheckPaypassStatusCompleted(e);
        }

        /// <summary>
        /// Запрос на получение пер пейпасса
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.GetPaypassCompletedEventArgs> GetPaypassAsync(CancellationToken cancellationToken, string aPassKey, string aLanguage)
        {
            ApiCallCompletedEventArgs e = await _me._webService.GetPaypassTask(cancellationToken, aPassKey, aLanguage);
            return _me.GetPaypassCompleted(e);
        }

        /// <summary>
        /// Запрос на обновление пер пейпасса
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.ResetPaypassCompletedEventArgs> ResetPaypassAsync(CancellationToken cancellationToken, string aPassKey, string aPass)
        {
            ApiCallCompletedEventArgs e = await _me._webService.ResetPaypassTask(cancellationToken, aPassKey, aPass);
            return _me.ResetPaypassCompleted(e);
        }
    }
}
