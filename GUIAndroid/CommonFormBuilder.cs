/*
 * Builds and manages an Android view tree for a CommonForm model. CreateForm empties the root
 * layout and inflates one striped row per form row. It picks a Create*Item method from each item's
 * runtime type name; that method inflates a widget, gives it the next sequential id, and registers
 * an error view under the item's Param. Widget change events call OnUserInput, which writes the
 * value into the form and raises ParamChanged. SubmitForm and GetSmsCode first clear all errors,
 * then call PaymentSystemsManager and route the returned messages to ShowError. Captcha wrappers
 * are kept in a list so ReloadAllChaptchas can refresh them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using Android.Widget;
using Android.Views;

using Core;
using Core.DL;
using Core.BL;
using static Core.BL.CommonForm;
using Core.BL.Managers;

namespace GUIAndroid
{
	public partial class CommonFormBuilder
	{
		/// <summary>
		/// Pairs a model row with the row view inflated for it, so SetRowVisibility can find a row
		/// by parameter and restyle its view.
		/// </summary>
		public class CommonRowWrapper
		{
			/// <summary>
			/// Validity comes from the model row, not from the view.
			/// </summary>
			public bool IsValid { get { return this.row.IsValid; } }

			public View View
			{
				get { return view; }
			}

			public CommonRow Row
			{
			    get { return row; }
			}

		    View view;
			CommonRow row;

		    public CommonRowWrapper(CommonRow row, View view)
			{
				this.view = view;
				this.row = row;
			}
		}

		/// <summary>
		/// Base for widget wrappers; it keeps the form item and the Android context that subclasses
		/// need to load resources and update the item.
		/// </summary>
		public class CommonInputWrapper
		{
			protected CommonInputItem item;
			protected Android.Content.Context context;

			public CommonInputWrapper(Android.Content.Context context, CommonInputItem item)
			{
				this.item = item;
				this.context = context;
			}

		}

		public partial class CaptchaWrapper : CommonInputWrapper
		{
			/// <summary>
			/// Views found in the captcha layout by CreateCaptchaItem; any of them can be null if
			/// the layout lacks that id.
			/// </summary>
			public Android.Widget.ImageView ivCaptcha;
			public Android.Widget.ImageView ivRefresh;
			public Android.Widget.EditText etValue;
			public Android.Support.Design.Widget.TextInputLayout tilValue;

			/// <summary>
			/// Shows the captcha the form came with, and a tap on the refresh icon asks for another.
			/// </summary>
			public CaptchaWrapper(Android.Content.Context context, CaptchaInputItem item, Android.Widget.ImageView ivCaptcha, Android.Widget.ImageView ivRefresh, Android.Widget.EditText etValue, Android.Support.Design.Widget.TextInputLayout tilValue)
				: base(context, item)
			{
				this.ivCaptcha = ivCaptcha;
				this.ivRefresh = ivRefresh;
				this.etValue = etValue;
				this.tilValue = tilValue;

				// Runs in the constructor so the captcha received with the form is visible at
				// once, before any refresh.
				AdjustCaptchaImage();
				// The async lambda lets a tap start a refresh without blocking the UI thread.
				ivRefresh.Click += async (a, q) => await RefreshCaptcha();
			}
		
			public void AdjustCaptchaImage()
			{
				// Reads ImageBase64 on every call, so the image always shows whatever the item
				// holds at that moment; Convert.FromBase64String throws FormatException if the
				// text is not valid base64.
				var imageBytes = Convert.FromBase64String((item as CaptchaInputItem).ImageBase64);
				ivCaptcha.SetImageBitmap(Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length));
			}

			public async Task RefreshCaptcha()
			{
				Android.Views.Animations.Animation anim = null;
				bool ended = false;

				// The rotating refresh icon is used only on API level 11 and above; older devices
				// refresh without animation.
				if ((int) Android.OS.Build.VERSION.SdkInt >= 11)
				{
					// Each time a rotation ends, this handler restarts it while ended is false, so
					// the icon spins for as long as the request takes. Once ended is set, the
					// current turn finishes and the spinning stops.
					EventHandler<Android.Views.Animations.Animation.AnimationEndEventArgs> animationEnded = (a, q) =>
					{
						if (!ended)
							ivRefresh.StartAnimation(q.Animation);
					};
					anim = Android.Views.Animations.AnimationUtils.LoadAnimation(context, Resource.Animation.rotation);
					ivRefresh.StartAnimation(anim);
					// StartAnimation has just assigned anim to ivRefresh.Animation, so the end
					// handler is attached to that same animation.
					ivRefresh.Animation.AnimationEnd += animationEnded;
				}

				// The old image is dimmed while the request is in flight.
				ivCaptcha.Alpha = 0.25f;
				var res = await PaymentSystemsManager.RefreshCaptchaTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage, item as CaptchaInputItem);
				
				// Set whatever the result, so the spinner stops on failure too; on failure the
				// image stays dimmed at 0.25.
				ended = true;

				// On success the new image is shown and the old answer is dropped. Clearing
				// etValue also fires its TextChanged handler, which sends "" to OnUserInput before
				// SetParamValue(null) resets the item.
				if (res.Error == null)
				{
					AdjustCaptchaImage();
					etValue.Text = "";
					ivCaptcha.Alpha = 1;
					(item as CaptchaInputItem).SetParamValue(null);
				}
			}
		}

		/// <summary>
		/// Model that supplies the rows and receives every value the user enters.
		/// </summary>
		protected CommonForm _commonForm;

		protected LayoutInflater _inflater;

		protected LinearLayout _root;

		protected string _accountCurrency;

		/// <summary>
		/// Next id to give an input view; it counts up from 0 in creation order and is reset by
		/// CreateForm.
		/// </summary>
		protected int _currentInputId;

		/// <summary>
		/// Captcha wrappers of the current build, refreshed one by one by ReloadAllChaptchas.
		/// </summary>
		protected List<CaptchaWrapper> _capthcas;

		/// <summary>
		/// Only rows that rendered at least one item; SetRowVisibility restripes this list.
		/// </summary>
		protected List<CommonRowWrapper> _rows;
		/// <summary>
		/// Error views keyed by item Param: either a TextInputLayout or the error TextView inside
		/// an item layout.
		/// </summary>
		protected Dictionary<string, View> _errorViews;

		/// <summary>
		/// Raised after every OnUserInput call with the parameter name, whether or not the form
		/// accepted the value.
		/// </summary>
		public EventHandler<string> ParamChanged;

		public bool IsValid 
		{ 
			get 
			{ 
				return _commonForm.IsValid; 
			} 
		}

		public List<KeyValuePair<string, string>> Values
		{
			get { return _commonForm.Values; }
		}

		/// <summary>
		/// Uses the first shown row with an item that contains param; an unknown name does nothing.
		/// </summary>
		public void SetRowVisibility(string param_name, bool visible)
		{
			var row = _rows.Where(x => x.Row.Items.Any(q => q.ContainsParam(param_name))).FirstOrDefault();
			if (row == null)
				return;

			row.View.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;

			// Restripes only the visible rows so gray and white keep alternating. Example: rows A,
			// B, C start gray, white, gray; hiding B leaves A gray and C white.
			int count = 0;
			foreach (var view in _rows)
			{
				if (view.View.Visibility == ViewStates.Visible)
				{
					count++;
					if (count % 2 != 0)
						view.View.SetBackgroundResource(Resource.Drawable.list_body_shadow_bg_gray);
					else
						view.View.SetBackgroundResource(Resource.Drawable.template_body_bg_shadows);
				}
			}
		}

		/// <summary>
		/// Only stores its inputs; nothing is drawn until CreateForm runs.
		/// </summary>
		public CommonFormBuilder(CommonForm commonForm, string accountCurrency, Android.Content.Context context, LinearLayout root)
		{
			_commonForm = commonForm;
			_accountCurrency = accountCurrency;
			_inflater = LayoutInflater.From(context);
			_root = root;
			_currentInputId = 0;
			_rows = new List<CommonRowWrapper>();
			_capthcas = new List<CaptchaWrapper>();
			_errorViews = new Dictionary<string, View>();
		}

		/// <summary>
		/// Holds the first error view shown since the last ClearAllErrors. It is the error view
		/// itself (a TextInputLayout or TextView), not the row layout.
		/// </summary>
		protected View _firstInvalidRow;
		public View FirstInvalidRow {
			get {
				return _firstInvalidRow;
			}
		}

		/// <summary>
		/// Old errors are cleared first, so only messages from this submit remain on screen. The
		/// caller gets the raw result, and FirstInvalidRow then points at the first field that
		/// received an error.
		/// </summary>
		public virtual async Task<PaymentSystemsManager.CommonMakeOperationEventArgs> SubmitForm(CancellationToken token)
		{
			ClearAllErrors();

			// отправка формы
			var resSend = await PaymentSystemsManager.SubmitFormTaskAsync(token, LanguageMapper.CurrentLanguage, _commonForm, false, PaymentSystemsManager.OperationTypeEnum.Common);
			// ErrorMessages maps a parameter name to its message; ShowError ignores any name that
			// has no registered error view.
			if (resSend != null && resSend.ErrorMessages.Count > 0)
			{
				// показ ошибок, если ошибочные поля определены PaymentSystemsApi формы
				foreach(var error in resSend.ErrorMessages)
					ShowError(error.Key, error.Value);

				return resSend;
			}
			return resSend;
		}

		/// <summary>
		/// Any non-null result is passed to ShowError under "SmsCode", whatever its ErrorMessage
		/// holds.
		/// </summary>
		public virtual async Task<PaymentSystemsManager.GetSmsOperationEventArgs> GetSmsCode(CancellationToken token)
		{
			ClearAllErrors();

			var res = await PaymentSystemsManager.GetSmsCodeTaskAsync(token, LanguageMapper.CurrentLanguage, _commonForm, false, PaymentSystemsManager.OperationTypeEnum.Common);
			if (res != null)
			{
				ShowError("SmsCode", res.ErrorMessage);
				return res;
			}

			return res;
		}

		/// <summary>
		/// Can be called again to rebuild: the old views are disposed and every list is reset
		/// before the rows are inflated.
		/// </summary>
		public void CreateForm(IFormActionsListener formListener)
		{
			_currentInputId = 0;

			// clear old views
			if (((ViewGroup) _root).ChildCount > 0)
			{
				// The children are copied first because RemoveAllViews empties the layout, and
				// they still have to be disposed after they are detached.
				View[] cc = new View[((ViewGroup) _root).ChildCount];
				for (int i = 0; i < cc.Length; i++)
					cc[i] = ((ViewGroup) _root).GetChildAt(i);

				// remove all
				((ViewGroup) _root).RemoveAllViews();

				// dispose all views
				for (int i = 0; i < cc.Length; i++)
				{
					cc[i].Dispose();
				}
			}
			// Must be cleared before a rebuild, since AddErrorView uses Dictionary.Add, which
			// throws when a Param is added a second time.
			_errorViews.Clear();
			_rows.Clear();
			_capthcas.Clear();

			// Counts every model row, including empty rows removed below. Example: if row 2 has no
			// items, rows 1 and 3 are both odd and both get gray until SetRowVisibility restripes
			// them.
			int rowIndex = 0;

			// create rows
			foreach (var row in _commonForm.Rows)
			{
				rowIndex++;
				// Inflate with attach set to true returns the root, so the new row is taken as the
				// root's last child; the same pattern is used for the label and item container.
				_inflater.Inflate(Resource.Layout.charredline, _root, true);

				LinearLayout _row =((ViewGroup) _root).GetChildAt(((ViewGroup) _root).ChildCount - 1) as LinearLayout;

				// striped background
				if (rowIndex % 2 != 0)
					_row.SetBackgroundResource(Resource.Drawable.list_body_shadow_bg_gray);
				else
					_row.SetBackgroundResource(Resource.Drawable.template_body_bg_shadows);

				// row label
				_inflater.Inflate(Resource.Layout.commonform_label, _row, true);
				TextView labelText = ((ViewGroup) _row).GetChildAt(((ViewGroup) _row).ChildCount - 1) as TextView;
				if (labelText != null)
				{
					// A row without a label, or with a blank one, hides the label view.
					labelText.Text = row.Label != null ? row.Label.Text : null;
					labelText.Visibility = string.IsNullOrWhiteSpace(labelText.Text) ? ViewStates.Gone : ViewStates.Visible;
				}

				// row items
				_inflater.Inflate(Resource.Layout.commonform_row, _row, true);
				LinearLayout rowItems =((ViewGroup) _row).GetChildAt(((ViewGroup) _row).ChildCount - 1) as LinearLayout;

				// Counts items whose type was recognised; an unknown type adds nothing.
				int i = 0;

				// add items
				foreach (var item in row.Items)
				{
					// Dispatch matches the exact runtime type name, so a subclass with a different
					// name is skipped silently.
					switch (item.GetType().Name)
					{
						case "TextInputItem":
							CreateTextInputItem(item as TextInputItem, rowItems);
							i++;
							break;
						case "NumberInputItem":
							CreateNumberInputItem(item as NumberInputItem, rowItems);
							i++;
							break;
						case "PhoneInputItem":
							CreatePhoneInputItem(item as PhoneInputItem, rowItems);
							i++;
							break;
						case "AmountInputItem":
							CreateAmountInputItem(_commonForm, item as AmountInputItem, rowItems);
							i++;
							break;
						case "SelectInputItem":
							CreateSelectInputItem(item as SelectInputItem, rowItems);
							i++;
							break;
						case "LabelItem":
							CreateLabelItem(item as LabelItem, rowItems);
							i++;
							break;
						case "CaptchaInputItem":
							CreateCaptchaItem(item as CaptchaInputItem, rowItems);
							i++;
							break;
						case "ButtonItem":
							CreateButtonItem(item as ButtonItem, rowItems, formListener);
							i++;
							break;
						case "CheckboxItem":
							CreateCheckboxItem(item as CheckboxItem, rowItems);
							i++;
							break;
					}
				}

				// Rows with no rendered items are taken out of the layout and kept out of _rows,
				// so they are neither restriped nor searched.
				if (i < 1)
				{
					// remove empty item rows
					_row.RemoveView(rowItems);
					_root.RemoveView(_row);
				}
				else
					_rows.Add(new CommonRowWrapper(row, _row));
			}
		}

		/// <summary>
		/// A TextInputLayout shows errors through its own error slot. Any other view gives up its
		/// child with id error, which starts hidden; if it has none, that parameter cannot show
		/// errors. A duplicate Param in one form makes Dictionary.Add throw.
		/// </summary>
		void AddErrorView(CommonInputItem item, View view)
		{
			if (view  as Android.Support.Design.Widget.TextInputLayout != null)
				_errorViews.Add(item.Param, view);
			else
			{
				var view1 = view.FindViewById<TextView>(Resource.Id.error);
				if (view1 != null)
				{
					_errorViews.Add(item.Param, view1);
					view1.Visibility = ViewStates.Gone;
				}
			}
		}

		protected void CreateTextInputItem(TextInputItem item, LinearLayout rowItems)
		{
			var _item =
				(LinearLayout)_inflater.Inflate(Resource.Layout.commonform_input, null);
			var _input = _item.FindViewById<Android.Widget.AutoCompleteTextView>(Resource.Id.input_field);
			var _wrapper = _item.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Resource.Id.input_wrapper);

			if (_input != null)
			{
				// A MaxTextLength of zero or less means no length limit.
				if (item.MaxTextLength > 0)
					_input.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter((int)item.MaxTextLength) });

				if (item.KeyboardType == TextInputItem.KeyboardTypeEnum.Numeric)
					_input.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;

				// The password flag is ORed onto whatever input type is already set, including the
				// numeric class chosen above.
				if (item.IsPassword)
					_input.InputType = _input.InputType | Android.Text.InputTypes.TextVariationPassword;

				// Ids come from the shared counter, so every input gets a distinct id within one
				// build.
				_input.Id = _currentInputId++;

				if (_wrapper != null)
					_wrapper.Hint = item.Placeholder;

				// This handler is attached before DefaultValue is assigned below, so setting the
				// default also writes it into the form through OnUserInput.
				EventHandler<Android.Text.TextChangedEventArgs> changeCallback = (a, q) =>
				{ OnUserInput(item.Param, q.Text.ToString()); };
				_input.TextChanged += changeCallback;

				var _label = _item.FindViewById<Android.Views.View>(Resource.Id.input_view);
				TextView labelTextView = null;

				if (_label != null)
				{
					labelTextView = _label as TextView;
				}

				// The hint text appears only while the field has focus, and never when it is
				// blank.
				if (labelTextView != null)
				{
					labelTextView.Text = item.InputHint;
					labelTextView.Visibility = ViewStates.Gone;
					EventHandler<Android.Views.View.FocusChangeEventArgs> focusCallback = (a, q) =>
					{
						if (string.IsNullOrWhiteSpace(labelTextView.Text))
							labelTextView.Visibility = ViewStates.Gone;
						else
							labelTextView.Visibility = q.HasFocus ? ViewStates.Visible : ViewStates.Gone;
					};
					_input.FocusChange += focusCallback;
				}

				if (item.DefaultValue != null)
					_input.Text = (string)item.DefaultValue;

				// Autocomplete suggestions are attached only when there is at least one.
				if (item.Autocomplete.Count > 0)
				{
					var auto = new ArrayAdapter<string>(_inflater.Context, Android.Resource.Layout.SimpleDropDownItem1Line, item.Autocomplete.ToArray());
					_input.Adapter = auto;
				}

				// The weight divides the row's width among the items that share it.
				_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
				rowItems.AddView(_item);

				// The wrapper layout is registered as the error view, so errors use its built-in
				// error slot.
				AddErrorView(item, _wrapper);
			}
		}

		/// <summary>
		/// A static text item: it gets no input id, no change handler and no error view.
		/// </summary>
		protected void CreateLabelItem(LabelItem item, LinearLayout rowItems)
		{
			TextView label = (TextView)_inflater.Inflate(Resource.Layout.commonform_label, null);

			if (label != null)
			{
				label.Text = item.Text;
				label.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
				rowItems.AddView(label);
			}
		}

		protected void CreateCaptchaItem(CaptchaInputItem item, LinearLayout rowItems)
		{
			View _item =
				_inflater.Inflate(Resource.Layout.commonform_captcha, null);

			if (_item == null)
				return;

			_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
			// The item is attached to the row before its child views are looked up, and stays
			// attached even if no input is found.
			rowItems.AddView(_item);

			Android.Support.Design.Widget.TextInputLayout _wrapper = null;
			var _input = _item.FindViewById<Android.Widget.EditText>(Resource.Id.input_field);

			if (_input != null)
			{
				_input.Id = _currentInputId++;

				_input.Hint = item.Placeholder;

				_input.TextChanged += (a, q) =>
				{ OnUserInput(item.Param, q.Text.ToString()); };

				_wrapper = _item.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Resource.Id.captcha_wrapper);

				if (_wrapper != null)
					AddErrorView(item, _wrapper);
			}

			var _ivCaptcha = _item.FindViewById<Android.Widget.ImageView>(Resource.Id.captha_img);
			var _ivRefresh = _item.FindViewById<Android.Widget.ImageView>(Resource.Id.refresh);

			// Building the wrapper decodes the first image at once and hooks up the refresh icon.
			var wrapper = new CaptchaWrapper(_inflater.Context, item, _ivCaptcha, _ivRefresh, _input, _wrapper);
			_capthcas.Add(wrapper);
		}

		/// <summary>
		/// A click is passed to the listener given to CreateForm; with a null listener the click
		/// does nothing.
		/// </summary>
		protected void CreateButtonItem(ButtonItem item, LinearLayout rowItems, IFormActionsListener listener)
		{
			View _item =
				_inflater.Inflate(Resource.Layout.commonform_button, null);

			if (_item == null)
				return;

			_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
			rowItems.AddView(_item);

			var _button = _item.FindViewById<Android.Widget.Button>(Resource.Id.button);

			if (_button != null)
			{
				_button.Id = _currentInputId++;
				_button.Text = item.Placeholder;
				_button.Click += (a, q) =>
				{
					if (listener == null)
						return;

					listener.OnButtonClicked(item);
				};
			}

			var _exTextView = _item.FindViewById<TextView>(Resource.Id.button_help);
			if (_exTextView != null)
			{
				_exTextView.Text = item.Help;
				// Help text is shown only when it is not blank.
				_exTextView.Visibility = string.IsNullOrWhiteSpace(item.Help) ? ViewStates.Gone : ViewStates.Visible;
			}

			AddErrorView(item, _item);
		}

		protected void CreateCheckboxItem(CheckboxItem item, LinearLayout rowItems)
		{
			View _item =
				_inflater.Inflate(Resource.Layout.commonform_check, null);

			if (_item == null)
				return;

			_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
			rowItems.AddView(_item);

			var _input = _item.FindViewById<Android.Widget.CheckBox>(Resource.Id.checkbox);

			if (_input != null)
			{
				_input.Id = _currentInputId++;
				_input.Text = item.Placeholder;
				// The initial state is taken from Value only when it is a bool, and it is set
				// before the handler is attached, so it is not written back into the form.
				_input.Checked = (item.Value is bool) ? (bool)item.Value : false;
				// The form receives "True" or "False", the output of bool.ToString.
				_input.CheckedChange += (a, q) =>
				{ OnUserInput(item.Param, _input.Checked.ToString()); };
			}

			AddErrorView(item, _item);
		}

		/// <summary>
		/// Each captcha's refresh is awaited before the next one starts, so the requests run one at
		/// a time.
		/// </summary>
		public async Task ReloadAllChaptchas()
		{
			foreach (var c in _capthcas)
			{
				await c.RefreshCaptcha();
			}
		}

		protected void CreateNumberInputItem(NumberInputItem item, LinearLayout rowItems)
		{
			LinearLayout _item =
				(LinearLayout)_inflater.Inflate(Resource.Layout.commonform_input_number, null);
			var _input = _item.FindViewById<Android.Widget.EditText>(Resource.Id.input_field);

			if (_input != null)
			{
				if (item.MaxTextLength > 0)
					_input.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter((int)item.MaxTextLength) });

				// Unlike text and phone items, a number item gets no default value, so the form
				// sees nothing until the user types.
				_input.Id = _currentInputId++;
				_input.TextChanged += (a, q) =>
				{ OnUserInput(item.Param, q.Text.ToString()); };
				_input.Hint = item.Placeholder;

				_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
				rowItems.AddView(_item);

				AddErrorView(item, _item);
			}
		}

		protected void CreatePhoneInputItem(PhoneInputItem item, LinearLayout rowItems)
		{
			LinearLayout _item =
				(LinearLayout)_inflater.Inflate(Resource.Layout.commonform_input_phone, null);
			var _input = _item.FindViewById<Android.Widget.EditText>(Resource.Id.input_field);

			if (_input != null)
			{
				_input.Id = _currentInputId++;
				_input.TextChanged += (a, q) =>
				{ OnUserInput(item.Param, q.Text.ToString()); };
				_input.Hint = item.Placeholder;
				// The default is set after the handler is attached, so it is written into the form
				// as well.
				if (item.DefaultValue != null)
					_input.Text = (string)item.DefaultValue;

				_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
				rowItems.AddView(_item);

				AddErrorView(item, _item);
			}
		}

		protected void CreateAmountInputItem(CommonForm form, AmountInputItem item, LinearLayout rowItems)
		{
			string _commissionString = "";
			// When the item names no currency, the account currency is used.
			string _currency = string.IsNullOrEmpty(item.Currency) ? _accountCurrency : item.Currency;

			TableLayout _item = (TableLayout)_inflater.Inflate(Resource.Layout.commonform_input_amount, null);
			TableRow _commissionItem = _item.FindViewById<TableRow>(Resource.Id.commission);
			TextView commissionText = null;

			if (_commissionItem != null)
			{
				// The commission row is shown only when the form has a commission.
				_commissionItem.Visibility = form.Commission != null ? ViewStates.Visible : ViewStates.Gone;
				commissionText = _commissionItem.FindViewById<TextView>(Resource.Id.commission_text);

				if (form.Commission != null)
				{
					System.Text.StringBuilder messageBuilder = new System.Text.StringBuilder();
					messageBuilder.Append(_commissionItem.Context.GetString(Resource.String.comission) + ": ");

					// Example with percent 2, fixed 10, minimum 5 and currency USD: label, then
					// "2% 10 USD (minimum 5 USD)"; any part whose value is zero is left out.
					if (form.Commission.RatePercent > 0)
						messageBuilder.Append(string.Format("{0}%", form.Commission.RatePercent));
					if (form.Commission.RateFixed > 0)
						messageBuilder.Append(string.Format(" {0} {1}", form.Commission.RateFixed, _currency));
					if (form.Commission.Min > 0)
						messageBuilder.Append(string.Format(" ({0} {1} {2})", _commissionItem.Context.GetString(Resource.String.minimum), form.Commission.Min, _currency));

					_commissionString = messageBuilder.ToString();
					commissionText.Text = _commissionString;
				}
			}

			EditText _input = _item.FindViewById<Android.Widget.EditText>(Resource.Id.amount_field);
			if (_input != null)
			{
				_input.Id = _currentInputId++;
				_input.Hint = item.Placeholder;
				_input.TextChanged += (a, q) =>
				{
					decimal value;
					// decimal.TryParse uses the current culture's number format.
					if (decimal.TryParse(q.Text.ToString(), out value))
					{
						// A valid number is written only while the field has focus, so a text
						// change made by code while it is unfocused is ignored.
						if (_input.HasFocus)
						{
							var c = form.Commission;
							if (c != null)
							{
								// When GetAmount returns null, the parameter is cleared and only
								// the base commission text is shown.
								var comission = form.Commission.GetAmount(value);

								if (comission != null)
								{
									OnUserInput(item.Param, value);

									// The fee for the typed total is appended with two decimals,
									// for example "..., 2.50 USD".
									commissionText.Text = string.Format("{0}: {1} {2}", _commissionString, form.Commission.GetComissionByTotal(value).ToString("#0.00"), _currency);
								}
								else
								{
									OnUserInput(item.Param, null);
									commissionText.Text = _commissionString;
								}
							}
							else
							{
								OnUserInput(item.Param, value);
							}
						}
					}
					else
					{
						// Text that does not parse, including empty text, clears the parameter
						// whether or not the field has focus.
						OnUserInput(item.Param, null);
						commissionText.Text = _commissionString;
					}
				};
			}

			var _currenct = _item.FindViewById<TextView>(Resource.Id.currency);
			if (_currenct != null)
			{
				_currenct.Text = _currency;
			}

			var _helpTextView = _item.FindViewById<TextView>(Resource.Id.help);
			// PATCH для отображения лимита с разными валютами в сообщении
			{
				if (_helpTextView != null)
				{
					// The help format depends on which limits are set; with no limits the help
					// line is emptied and hidden.
					if (item.Minimum != null && item.Maximum != null)
						_helpTextView.Text = string.Format(this._root.Context.GetString(Resource.String.limit_both_values), this._root.Context.GetString(Resource.String.input_limit), this._root.Context.GetString(Resource.String.input_limit_lo), item.Minimum.Value.ToString(), item.Maximum.Value.ToString(), _currency);
					else if (item.Minimum != null)
						_helpTextView.Text = string.Format(this._root.Context.GetString(Resource.String.limit_minimum_value), this._root.Context.GetString(Resource.String.input_limit), item.Minimum.Value.ToString(), _currency);
					else if (item.Maximum != null)
						_helpTextView.Text = string.Format(this._root.Context.GetString(Resource.String.limit_minimum_value), this._root.Context.GetString(Resource.String.input_limit_lo), item.Maximum.Value.ToString(), _currency);
					else
					{
						_helpTextView.Text = "";
						_helpTextView.Visibility = ViewStates.Gone;
					}
				}
			}

			_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)item.Weight);
			rowItems.AddView(_item);
			AddErrorView(item, _item);
		}

		protected void CreateSelectInputItem(SelectInputItem item, LinearLayout rowItems)
		{
			LinearLayout _item = (LinearLayout)_inflater.Inflate(Resource.Layout.commonform_input_select, null);
			Spinner _input = _item.FindViewById<Android.Widget.Spinner>(Resource.Id.select_field);

			if (_input != null)
			{
				// The adapter lists the option texts in the same order as Options, so a spinner
				// position matches an option index.
				var auto = new ArrayAdapter<string>(_root.Context, Android.Resource.Layout.SimpleSpinnerItem, item.Options.Select(x => x.Text).ToArray());

				auto.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
				_input.Adapter = (Android.Widget.ISpinnerAdapter)auto;

				if (item.Value != null)
				{
					// An option is preselected by comparing its Value with the item's value as a
					// string; if none matches, the spinner keeps its first entry.
					var foundOption = item.Options.Where(x => x.Value == item.Value.ToString()).FirstOrDefault();
					if (foundOption != null)
						_input.SetSelection(item.Options.IndexOf(foundOption));
				}

				// The selected position is turned back into the option's Value, not its text,
				// before it is written into the form.
				_input.ItemSelected += (a, q) =>
				{ OnUserInput(item.Param, item.Options.ElementAt(q.Position).Value); };

				_input.Id = _currentInputId++;

				var weight = 1.0f;
				// For the fiatCurrency parameter the width share is scaled down; for example,
				// weight 2 becomes 1.85.
				if (item.Param == "fiatCurrency")
					weight = 0.925f;

				_item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, (float)(item.Weight * weight));
				rowItems.AddView(_item);
				AddErrorView(item, _item);
			}
		}

		public void ShowError(string param, string error)
		{
			// The key is lowercased before lookup, so it matches only error views registered under
			// a lowercase Param.
			param = param.ToLower();
			if (_errorViews.ContainsKey(param))
			{
				var vi = _errorViews[param];
				vi.Focusable = true;
				// Only the first error since ClearAllErrors is recorded, so FirstInvalidRow points
				// at the earliest field that failed.
				if (_firstInvalidRow == null)
					_firstInvalidRow = vi;

				if (vi  as Android.Support.Design.Widget.TextInputLayout != null)
				{
					(vi as Android.Support.Design.Widget.TextInputLayout).ErrorEnabled = true;
					(vi as Android.Support.Design.Widget.TextInputLayout).Error = error;
				}
				else
				{
					(vi as TextView).Visibility = ViewStates.Visible;
					(vi as TextView).Text = error;
				}
			}
		}

		public void HideError(string param)
		{
			param = param.ToLower();
			// Reverses ShowError: the error text is emptied, the error slot is disabled or hidden,
			// and the view is made non-focusable again.
			if (_errorViews.ContainsKey(param))
			{
				var vi = _errorViews[param];
				vi.Focusable = false;
				if (vi  as Android.Support.Design.Widget.TextInputLayout != null)
				{
					(vi as Android.Support.Design.Widget.TextInputLayout).Error = "";
					(vi as Android.Support.Design.Widget.TextInputLayout).ErrorEnabled = false;
				}
				else
				{
					(vi as TextView).Visibility = ViewStates.Gone;
					(vi as TextView).Text = "";
				}
			}
		}

		/// <summary>
		/// Resets every registered error view and forgets the first invalid view; both SubmitForm
		/// and GetSmsCode call this before they send anything.
		/// </summary>
		public void ClearAllErrors()
		{
			foreach (var key in _errorViews.Keys)
				HideError(key);

			_firstInvalidRow = null;
		}

		/// <summary>
		/// Returns false when the form rejects the value by throwing; ParamChanged still fires,
		/// because it is raised in the finally block.
		/// </summary>
		public bool OnUserInput(string param, object val)
		{
			try
			{
				_commonForm.SetParamValue(param, val);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (ParamChanged != null)
					ParamChanged(this, param);
			}
		}

		/// <summary>
		/// Reads the "amount" entry of the form's values; if it is missing or cannot be parsed with
		/// the current culture, the result is 0.
		/// </summary>
		public double GetAmount()
		{
			try
			{
				var kvp = _commonForm.Values.Where(x => x.Key == "amount").First();
				return double.Parse(kvp.Value);
			}
			catch (Exception)
			{
				return 0;
			}

		}

		/// <summary>
		/// Implemented by the screen that hosts the form, so it can react to button items.
		/// </summary>
		public interface IFormActionsListener
		{
			void OnButtonClicked(ButtonItem item);
		}
	}

}
