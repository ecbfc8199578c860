/*
 * Builds a dialog where the user switches on quick betting and enters a stake, raising
 * QuickBetModeEnabled with the parsed amount on confirm. The title and starting sum come from the
 * arguments set by NewInstance, or from saved state after recreation. OnCreateDialog builds the
 * views and wires the checkbox and text handlers. OnResume then fetches the positive button, and
 * every later change recomputes whether that button is enabled: the box must be checked, and the
 * sum must parse and reach the account's MinBetLive.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using Core.Utils;
using Core.Utils;
using Core.DL;
using Android.Content;
using AlertDialog = Android.App.AlertDialog;
using R = GUIAndroid.Resource;

namespace GUIAndroid.Screens
{
    public class QuickBetDialogFragment: Android.Support.V4.App.DialogFragment
    {
        /// <summary>
        /// Starting with an empty delegate lets the confirm handler raise the event without a null
        /// check when nobody has subscribed.
        /// </summary>
        public event EventHandler<decimal> QuickBetModeEnabled = delegate {};
        
        private TextView textViewBalance, textViewMinSum;
        private TextView textViewForeignBets;
        
        private Button buttonOk;
        private CheckBox checkboxQuickBet;
        private EditText editTextQuickBetSum;

        private string title;
        private decimal quicBetSum;
        private AlertDialog dialog;
        
        public static QuickBetDialogFragment NewInstance(string title, decimal sum)
        {
            var fragment = new QuickBetDialogFragment();
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutString("title", title);
            // Bundle has no decimal type, so the sum travels as a double; converting decimal to
            // double can lose precision.
            fragment.Arguments.PutDouble("quicBetSum", (double)sum);
            
            return fragment;
        }
        
        public override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            
            // Only the opening sum is saved; text typed into the field is not copied back into
            // quicBetSum.
            outState.PutString("title", title);
            outState.PutDouble("quicBetSum", (double)quicBetSum);
        }
        
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            View view;
            
            if(savedInstanceState!=null)
            {
                this.title = savedInstanceState.GetString("title");
                this.quicBetSum = (decimal)savedInstanceState.GetDouble("quicBetSum");
            }
            else
            {
                this.title = Arguments.GetString("title");
                this.quicBetSum = (decimal)Arguments.GetDouble("quicBetSum");
            }
            
            var builder = new AlertDialog.Builder(Activity)
                .SetTitle(this.title)
                .SetPositiveButton(GetString (R.String.Confirm) , (s, q) =>
                            {
                                decimal val;
                                
                                // If the text does not parse as a currency amount, no event is
                                // raised, but the dialog still closes.
                                if (Core.Utils.Utils.CurrencyStringToDecimal(editTextQuickBetSum.Text, out val))
                                    this.QuickBetModeEnabled(this, val);
                                
                                this.Dismiss();
                            })

                .SetNegativeButton(GetString(R.String.Cancel), (s, q) => { this.Dismiss(); });
            
            view = ((Android.Support.V4.App.FragmentActivity)Activity).LayoutInflater.Inflate(R.Layout.msg_QuickBet, null);
            
            checkboxQuickBet = view.FindViewById<CheckBox>(R.Id.CheckBox_shortcutBet_IsEnabled);
            checkboxQuickBet.CheckedChange += OnCheckBox_shortcutBetIsEnabled_CheckedChange;
            
            textViewForeignBets = view.FindViewById<TextView>(R.Id.TextView_ForeignBets);
            
            // The {mainAddress} placeholder is replaced with the formatted main address plus a
            // trailing slash. The result is rendered as HTML, and LinkMovementMethod makes its
            // links clickable.
            var priceInfoText = GetString(R.String.PriceInfo).Replace("{mainAddress}", Core.Utils.Utils.GetMainUrlFormatted("kb",LanguageMapper.CurrentLanguage) + "/");
            textViewForeignBets.TextFormatted = Html.FromHtml(priceInfoText);
            textViewForeignBets.MovementMethod = LinkMovementMethod.Instance;

            string currencySymbol;
            
            // The return value is not checked, so both labels use whatever symbol the call writes
            // out.
            Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySymbol);
            
            textViewBalance = view.FindViewById<TextView>(R.Id.TextView_Amount);
            textViewBalance.Text = currencySymbol;
            
            textViewMinSum = view.FindViewById<TextView>(R.Id.TextView_MinBetSum);
            textViewMinSum.Text = string.Format("{0}: {1} {2}", GetString(R.String.MinBetSum), AuthorizationManager.accountInfo.MinBetLive, currencySymbol);
            
            editTextQuickBetSum = view.FindViewById<EditText>(R.Id.EditText_Sum);
            
            // A zero or negative sum leaves the field empty rather than showing 0.
            if(quicBetSum > decimal.Zero)
                editTextQuickBetSum.Text = quicBetSum.ToString();
            
            // The handler is attached after the prefill, so the initial text triggers no check.
            editTextQuickBetSum.AfterTextChanged += OnTextSum_TextChanged;
            
            builder.SetView(view);
            
            dialog = builder.Create();
            return dialog;
        }
        
        private void OnTextSum_TextChanged (object sender, Android.Text.AfterTextChangedEventArgs q)
        {
            this.OnMinSumStatusChanged();
        }
        
        void OnCheckBox_shortcutBetIsEnabled_CheckedChange (object sender, CompoundButton.CheckedChangeEventArgs q)
        {
            this.OnMinSumStatusChanged();
        }
        
        public override void OnResume()
        {
            base.OnResume ();
            
            if(this.buttonOk!=null)
                this.buttonOk.Enabled = false;
            
            // DialogFragment shows its dialog before OnResume, so the positive button exists here.
            this.buttonOk = this.dialog.GetButton((int)DialogButtonType.Positive);
            this.OnMinSumStatusChanged();
        }
        
        void OnMinSumStatusChanged()
        {
            // Changes arriving before OnResume has fetched the button are ignored, because
            // OnResume runs this check itself.
            if (this.buttonOk==null) return;
            
            decimal val;
            
            // The conditions short-circuit, so val is compared only after a successful parse. With
            // MinBetLive 10, "9.99" keeps the button disabled, and "10" enables it when the box is
            // checked.
            this.buttonOk.Enabled = this.checkboxQuickBet.Checked &&
                Core.Utils.Utils.CurrencyStringToDecimal(this.editTextQuickBetSum.Text, out val) &&
                val >= AuthorizationManager.accountInfo.MinBetLive;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
