/*
 * Callback that reports, once the check completes, whether operators are available.
 */
namespace GUIAndroid.Screens
{
    public interface IOperatorsCheckListener
    {
        void CallForOperatorsCompleted(bool isOperatorsAvailable);
    }
}
