// Stand-in for the text and button widgets of Android.Widget (Mono.Android): TextView, EditText, Button,
// CompoundButton/CheckBox/RadioButton, ImageView/ImageButton, ProgressBar, NumberPicker, Toast. They keep their
// state and fire their listeners (text watchers on any text change, CheckedChange on a toggle).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2,
		}

		public class EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) : EventArgs
		{
			public ImeAction ActionId { get; } = actionId;
			public KeyEvent Event { get; } = e;
			public bool Handled { get; set; } = handled;
		}

		string text = "";
		Java.Lang.ICharSequence formatted;
		IInputFilter[] filters = new IInputFilter[0];
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override void OnApplyAttributes(XmlAttributeSet a)
		{
			base.OnApplyAttributes(a);
			if (a.Get("text") != null)
				text = a.GetText("text");
			if (a.Get("hint") != null)
				Hint = a.GetText("hint");
			if (a.Get("inputType") != null)
				InputType = InputTypesParser.Parse(a.Get("inputType"));
			if (a.Get("maxLength") != null)
				filters = new IInputFilter[] { new InputFilterLengthFilter(a.GetInt("maxLength", int.MaxValue)) };
		}

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>The text; setting it fires the text watchers as Android does.</summary>
		public string Text
		{
			get => text;
			set => SetTextInternal(value, null);
		}

		public Java.Lang.ICharSequence TextFormatted
		{
			get => formatted ?? new Java.Lang.String(text);
			set => SetTextInternal(value?.ToString(), value);
		}

		void SetTextInternal(string value, Java.Lang.ICharSequence styled)
		{
			value = value ?? "";
			foreach (var f in filters)
				if (f is InputFilterLengthFilter lf && value.Length > lf.Max)
					value = value.Substring(0, lf.Max);
			var old = text;
			BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, value.Length));
			text = value;
			formatted = styled;
			TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(value), 0, old.Length, value.Length));
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(value)));
		}

		public void SetText(string value, BufferType type) => Text = value;
		public void SetText(Java.Lang.ICharSequence value, BufferType type) => TextFormatted = value;
		public void SetText(int resid) => Text = Context.GetString(resid);
		public string Hint { get; set; }
		public InputTypes InputType { get; set; }
		public GravityFlags Gravity { get; set; }
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public int MaxLines { get; private set; }
		public Color? TextColor { get; private set; }
		public Typeface Typeface { get; private set; }

		public void SetMaxLines(int maxLines) => MaxLines = maxLines;
		public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : 0;
		public void SetFilters(IInputFilter[] value) => filters = value ?? new IInputFilter[0];
		public void SetTextColor(Color color) => TextColor = color;
		/// <summary>
		/// Both overloads ignore the style resource in this stub. Android applies the style's text
		/// size, color and typeface to the view.
		/// </summary>
		public void SetTextAppearance(Context context, int resId) { }
		public void SetTextAppearance(int resId) { }
		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
		public void SetTypeface(Typeface tf) => Typeface = tf;

		/// <summary>The IME action key (Done, Go, ...) pressed on this field.</summary>
		public bool OnEditorAction(ImeAction actionCode)
		{
			if (EditorAction == null)
				return false;
			var e = new EditorActionEventArgs(true, actionCode, null);
			EditorAction(this, e);
			return e.Handled;
		}

		public override string ToString() => base.ToString() + " \"" + text + "\"";
	}

	static class InputTypesParser
	{
		public static InputTypes Parse(string value)
		{
			InputTypes result = 0;
			foreach (var part in value.Split('|'))
			{
				switch (part.Trim())
				{
					case "number":
						result |= InputTypes.ClassNumber;
						break;
					case "numberDecimal":
						result |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
						break;
					case "phone":
						result |= InputTypes.ClassPhone;
						break;
					case "textPassword":
						result |= InputTypes.ClassText | InputTypes.TextVariationPassword;
						break;
					case "textEmailAddress":
						result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
						break;
					default:
						result |= InputTypes.ClassText;
						break;
				}
			}
			return result;
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
			Focusable = true;
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Focusable = true;
		}

		/// <summary>
		/// This stub ignores the index. Android moves the cursor there and throws an
		/// IndexOutOfBoundsException when the index lies outside the text.
		/// </summary>
		public void SetSelection(int index) { }
	}

	public class AutoCompleteTextView(Context context) : EditText(context)
	{
		public IListAdapter Adapter { get; set; }

		public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public interface ICheckable : IJavaObject
	{
		bool Checked { get; set; }
		void Toggle();
	}

	public abstract class CompoundButton : Button, ICheckable
	{
		public class CheckedChangeEventArgs(bool isChecked) : EventArgs
		{
			public bool IsChecked { get; } = isChecked;
		}

		bool isChecked;

		protected CompoundButton(Context context) : base(context) { }
		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override void OnApplyAttributes(XmlAttributeSet a)
		{
			base.OnApplyAttributes(a);
			isChecked = a.GetBool("checked", false);
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		/// <summary>Setting a new value fires CheckedChange, as Android does.</summary>
		public virtual bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public virtual void Toggle() => Checked = !Checked;
		public override string ToString() => base.ToString() + (isChecked ? " [x]" : " [ ]");

		/// <summary>A tap toggles the button and then calls its click listeners.</summary>
		public override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			// This stub always returns true. Android's CompoundButton returns whether a click
			// listener ran.
			return true;
		}
	}

	public class CheckBox(Context context) : CompoundButton(context);
	public class RadioButton(Context context) : CompoundButton(context)
	{
		/// <summary>A radio button only checks itself; the group unchecks the others.</summary>
		public override void Toggle()
		{
			if (!Checked)
			{
				Checked = true;
				if (ParentGroup is RadioGroup g)
					g.Check(Id);
			}
		}
	}

	public class CheckedTextView : TextView, ICheckable
	{
		public CheckedTextView(Context context) : base(context) { }
		public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Checked { get; set; }

		public void Toggle() => Checked = !Checked;
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override void OnApplyAttributes(XmlAttributeSet a)
		{
			base.OnApplyAttributes(a);
			var src = a.Get("src") ?? a.Get("srcCompat");
			if (src != null && src.StartsWith("@", StringComparison.Ordinal))
			{
				var id = ResourceTable.ResolveReference(src);
				if (!ResourceTable.DrawableExists(id))
					throw new InflateException("Binary XML file: Error inflating " + GetType().Name + ": src " + src + " not found");
				ImageResource = id;
			}
		}

		/// <summary>The drawable resource shown (0 when none or a bitmap).</summary>
		public int ImageResource { get; private set; }

		public Bitmap ImageBitmap { get; private set; }

		public void SetImageResource(int resId)
		{
			// This stub throws for an unknown id. Android's ImageView does not throw here; it logs
			// a warning and shows no image.
			if (!ResourceTable.DrawableExists(resId))
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resId.ToString("x"));
			ImageResource = resId;
			ImageBitmap = null;
		}

		public void SetImageBitmap(Bitmap bm)
		{
			ImageBitmap = bm;
			ImageResource = 0;
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
			Clickable = true;
		}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
		}
	}

	public class ProgressBar(Context context) : View(context)
	{
		internal override void OnApplyAttributes(XmlAttributeSet a)
		{
			base.OnApplyAttributes(a);
			Max = a.GetInt("max", 100);
			Progress = a.GetInt("progress", 0);
			Indeterminate = a.GetBool("indeterminate", false);
		}

		public bool Indeterminate { get; set; }
		public int Max { get; set; } = 100;
		/// <summary>
		/// This stub does no clamping. Android keeps Progress within the bar's range, so a value
		/// above Max reads back as Max.
		/// </summary>
		public int Progress { get; set; }
	}

	public class NumberPicker(Context context) : LinearLayout(context)
	{
		public class ValueChangeEventArgs : EventArgs
		{
			public ValueChangeEventArgs(NumberPicker picker, int oldVal, int newVal)
			{
				Picker = picker;
				OldVal = oldVal;
				NewVal = newVal;
			}

			public NumberPicker Picker { get; }
			public int OldVal { get; }
			public int NewVal { get; }
		}

		int value;
		string[] displayed;

		public event EventHandler<ValueChangeEventArgs> ValueChanged;
		public int MinValue { get; set; }
		public int MaxValue { get; set; }

		/// <summary>Setting it from code fires no event (as Android); PickValue is the user's pick.</summary>
		public int Value
		{
			get => value;
			set => this.value = Math.Min(Math.Max(value, MinValue), Math.Max(MinValue, MaxValue));
		}

		public void SetDisplayedValues(string[] values) => displayed = values;

		/// <summary>The user turning the wheel to a value: sets it and fires ValueChanged.</summary>
		public void PickValue(int newValue)
		{
			var old = value;
			Value = newValue;
			if (old != value)
				ValueChanged?.Invoke(this, new ValueChangeEventArgs(this, old, value));
		}

		public override string ToString()
		{
			var shown = displayed != null && value - MinValue >= 0 && value - MinValue < displayed.Length ? displayed[value - MinValue] : value.ToString();
			return base.ToString() + " value=" + shown;
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>Shown toasts are recorded by the stand-in (Droid.Toasts) and reported to its ToastShown event.</summary>
	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		public string Text => text;
		public ToastLength Duration { get; set; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text) { Duration = duration };
		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId)) { Duration = duration };
		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString()) { Duration = duration };
		public void Show()
		{
			if (UiThread.IsUiThread || UiThread.Thread == null)
				Droid.ShowToast(text);
			else
				UiThread.Post(() => Droid.ShowToast(text));
		}
	}
}

namespace Android.Views
{
	public class KeyEvent : Java.Lang.Object { }
}

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject { }
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 1f;
		public int DensityDpi { get; set; } = 160;
		public int HeightPixels { get; set; } = 1920;
		public int WidthPixels { get; set; } = 1080;
	}

	public static class Log
	{
		/// <summary>Set to see log lines on stderr; they are dropped otherwise.</summary>
		public static bool Echo { get; set; }

		static int Write(string level, string tag, string msg)
		{
			if (Echo)
				Console.Error.WriteLine(level + "/" + tag + ": " + msg);
			// This stub always returns 0. Android's Log methods return the number of bytes
			// written.
			return 0;
		}

		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Info(string tag, string msg) => Write("I", tag, msg);
	}
}
