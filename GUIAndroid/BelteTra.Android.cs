/*
 * Submits deposit or withdrawal payment forms and routes each returned error message to the form,
 * and defines a coordinator-layout behavior that hides a linear layout or shows it again depending
 * on the direction of vertical nested scrolling. PaymentFormBuilder keeps the payment system and
 * operation given at construction and relies on the base builder for the form, context and root
 * layout. A shared bundle-size constant is also exposed.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Core.BL;
using GUIAndroid;
using Android.Content;
using Android.Widget;
using static Core.BL.Managers.PaymentSystemsManager;
using Core.BL.Managers;
using Core.DL;
using Android.Util;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Support.V4.View.Animation;

namespace GUIAndroid
{
    public class PaymentFormBuilder : CommonFormBuilder
    {
        private OperationTypeEnum _operation;
        protected CommonPaymentSystem _paymentSystem;
        public PaymentFormBuilder(CommonPaymentSystem paymentSystem, string accountCurrency, CommonForm commonForm, OperationTypeEnum operation, Context context, LinearLayout root)
            : base(commonForm, accountCurrency, context, root)
        {
            _paymentSystem = paymentSystem;
            _operation = operation;
        }

        /// <summary>
        /// For any operation other than Deposit or Withdraw nothing is submitted and null is
        /// returned, so callers must handle a null result.
        /// </summary>
        public override async Task<CommonMakeOperationEventArgs> SubmitForm(CancellationToken token)
        {
            // Clearing first ensures messages from an earlier attempt do not stay on screen when
            // this submission succeeds or reports different fields.
            ClearAllErrors();

            CommonMakeOperationEventArgs e = null;
            if (_operation == OperationTypeEnum.Deposit || _operation == OperationTypeEnum.Withdraw)
            {
                e = await SubmitFormTaskAsync(token, LanguageMapper.CurrentLanguage, _commonForm, true, _operation);
            }

            if (e != null && e.ErrorMessages.Count > 0)
            {
                foreach (var message in e.ErrorMessages)
                {
                    ShowError(message.Key, message.Value);
                }
            }

            return e;
        }
    }

    [global::Android.Runtime.Register("GUIAndroid.LinearLayoutBehavior")]
    public class LinearLayoutBehavior : CoordinatorLayout.Behavior
    {
        private static LookupTableInterpolator _interpolator = new FastOutSlowInInterpolator();
        private bool _isAnimating;

        public LinearLayoutBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int nestedScrollAxes)
        {
            // The value 2 is Android's vertical scroll-axis flag, so vertical nested scrolls are
            // always claimed, while other axes defer to the base behavior.
            return nestedScrollAxes == 2 || base.OnStartNestedScroll(coordinatorLayout, child, directTargetChild, target, nestedScrollAxes);
        }

        public override void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed)
        {
            base.OnNestedScroll(coordinatorLayout, child, target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed);
            // A negative consumed distance hides the layout and a positive one shows it: for
            // example, dyConsumed -12 on a visible layout makes it Gone, and a later 8 makes it
            // Visible. A distance of zero changes nothing.
            if (dyConsumed < 0)
            {
                if (_isAnimating || (child as View).Visibility != ViewStates.Visible)
                {
                    return;
                }
                Hide(child as LinearLayout);
                return;
            }

            if (dyConsumed > 0)
            {
                if ((child as View).Visibility == ViewStates.Visible)
                {
                    return;
                }
                Show(child as LinearLayout);
            }
        }

        private void Hide(LinearLayout layout)
        {
            // Gone, unlike Invisible, also frees the layout's space in its parent.
            layout.Visibility = ViewStates.Gone;
        }

        private void Show(LinearLayout layout)
        {
            layout.Visibility = ViewStates.Visible;
        }
    }

    public class AndroidUtils
    {
        public static readonly int MAX_BUNDLE_SIZE = 256000;
    }
}
