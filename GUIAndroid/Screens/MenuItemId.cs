/*
 * Identifiers for menu entries. Only the first member sets its value, so inserting or reordering
 * members renumbers every later one.
 */
namespace GUIAndroid.Screens
{
	public enum MenuItemId
	{
        /// <summary>
        /// Counting up from zero, Casses is 25 and Rules is 26.
        /// </summary>
        AccountHistory = 0,
        ApplicationExit,
		Authorization,
        Logout,
        LiveCart,
        Cart,
        Bets,
		Scores,
		LiveBets,
		LiveScores,
		LiveCalendar,
        AccountWithdrawals,
        AccountOperations,
        CurrentBets,
        CalculatedBets,
        AccountInfo,
        Toto,
        News,
        Settings,
        Help,
        Deposit,
        Withdraw,
        Helpdesk,
        Notifications,
        About,
        Casses,
        Rules,
	}
}
