// Stand-in for Android.Graphics, Android.Animation and Android.Views.Animations of Mono.Android. Nothing is drawn:
// colours, bitmaps, drawables and typefaces are inert holders; animations set their end values and report their
// end after their duration on the UI queue (an infinite one never ends).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;
		public Color(int argb)
		{
			this.argb = argb;
		}

		public Color(int r, int g, int b) : this(255, r, g, b) { }
		public Color(int r, int g, int b, int a)
		{
			argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
		}

		public int ToArgb() => argb;
		public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
		public static Color ParseColor(string colorString)
		{
			try
			{
				return new Color(ResourceTable.ParseColor(colorString));
			}
			catch (FormatException)
			{
				throw new Java.Lang.IllegalArgumentException("Unknown color " + colorString);
			}
		}

		public static implicit operator int(Color c) => c.argb;
		public static bool operator ==(Color a, Color b) => a.argb == b.argb;
		public static bool operator !=(Color a, Color b) => a.argb != b.argb;
		public override bool Equals(object obj) => obj is Color c && c.argb == argb;
		public override int GetHashCode() => argb;
		public override string ToString() => "#" + argb.ToString("X8");
		public static Color Black => new Color(unchecked((int)0xff000000));
		public static Color Blue => new Color(unchecked((int)0xff0000ff));
		public static Color DarkGray => new Color(unchecked((int)0xffa9a9a9));
		public static Color DarkOrange => new Color(unchecked((int)0xffff8c00));
		public static Color Green => new Color(unchecked((int)0xff008000));
		public static Color Orange => new Color(unchecked((int)0xffffa500));
		public static Color Red => new Color(unchecked((int)0xffff0000));
		public static Color Transparent => new Color(0);
		public static Color White => new Color(-1);
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface(TypefaceStyle style)
		{
			Style = style;
		}

		public TypefaceStyle Style { get; }
		public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);
		/// <summary>
		/// The family argument is ignored and only the style is kept, unlike Android, where the
		/// result is derived from the given family.
		/// </summary>
		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(style);
	}

	public class Bitmap(byte[] data) : Java.Lang.Object
	{
		public byte[] Data { get; } = data;
		/// <summary>
		/// Width and Height are always 0 here, not the decoded image's size.
		/// </summary>
		public int Width => 0;
		public int Height => 0;
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object { }
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

		/// <summary>Keeps the bytes; returns null for no data, as Android does for undecodable input.</summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			if (data == null || length <= 0)
				return null;
			// The bytes are copied without decoding, so data that is not an image still yields a
			// Bitmap here, while Android returns null for it.
			return new Bitmap(data.Skip(offset).Take(length).ToArray());
		}
	}

	public class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		public Rect() { }
		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		public Drawable() { }
		internal Drawable(int resourceId)
		{
			ResourceId = resourceId;
		}

		/// <summary>The resource it was loaded from (0 when made in code).</summary>
		public int ResourceId { get; }
	}

}

namespace Android.Animation
{
	public interface ITimeInterpolator : Android.Runtime.IJavaObject
	{
		float GetInterpolation(float input);
	}

	public interface ITypeEvaluator : Android.Runtime.IJavaObject { }
	public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator { }
	public abstract class Animator : Java.Lang.Object
	{
		public interface IAnimatorListener : Android.Runtime.IJavaObject
		{
			void OnAnimationCancel(Animator animation);
			void OnAnimationEnd(Animator animation);
			void OnAnimationRepeat(Animator animation);
			void OnAnimationStart(Animator animation);
		}

		protected readonly List<IAnimatorListener> listeners = new List<IAnimatorListener>();
		public void AddListener(IAnimatorListener listener) => listeners.Add(listener);
		public abstract void Start();
		public abstract void Cancel();
	}

	public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
	{
		public virtual void OnAnimationCancel(Animator animation) { }
		public virtual void OnAnimationEnd(Animator animation) { }
		public virtual void OnAnimationRepeat(Animator animation) { }
		public virtual void OnAnimationStart(Animator animation) { }
	}

	public enum ValueAnimatorRepeatMode
	{
		Restart = 1,
		Reverse = 2,
	}

	public class ValueAnimator : Animator
	{
		public const int Infinite = -1;

		object token;
		bool running;

		public int RepeatCount { get; set; }
		public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;
		public long Duration { get; private set; } = 300;
		public bool IsRunning => running;
		public bool IsStarted => running;
		public ITypeEvaluator Evaluator { get; private set; }
		public ITimeInterpolator Interpolator { get; private set; }

		public virtual ValueAnimator SetDuration(long duration)
		{
			Duration = duration;
			return this;
		}

		public void SetEvaluator(ITypeEvaluator value) => Evaluator = value;
		public void SetInterpolator(ITimeInterpolator value) => Interpolator = value;
		internal virtual void ApplyEnd() { }

		/// <summary>Reports the start; a finite animation sets its end value and ends after its duration.</summary>
		public override void Start()
		{
			Cancel();
			running = true;
			foreach (var l in listeners.ToList())
				l.OnAnimationStart(this);
			if (RepeatCount == Infinite)
				return;
			// No intermediate values are produced and the interpolator is never consulted.
			// Listeners never get OnAnimationRepeat; for example, a 300 ms animation with
			// RepeatCount 2 just ends once after 900 ms.
			var t = token = new object();
			UiThread.PostDelayed(() =>
			{
				if (token != t)
					return;
				running = false;
				token = null;
				ApplyEnd();
				foreach (var l in listeners.ToList())
					l.OnAnimationEnd(this);
			}, Math.Max(50, Duration * (RepeatCount + 1)), t);
		}

		public override void Cancel()
		{
			if (!running)
				return;
			running = false;
			var t = token;
			token = null;
			if (t != null)
				UiThread.Remove((x, a) => x == t);
			foreach (var l in listeners.ToList())
			{
				l.OnAnimationCancel(this);
				l.OnAnimationEnd(this);
			}
		}
	}

	public sealed class ObjectAnimator : ValueAnimator
	{
		Java.Lang.Object target;
		string property;
		object endValue;

		public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) =>
			new ObjectAnimator { target = target, property = propertyName, endValue = values.Length > 0 ? (object)values[values.Length - 1] : null };

		public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) =>
			new ObjectAnimator { target = target, property = propertyName, endValue = values.Length > 0 ? (object)values[values.Length - 1] : null };

		public new ObjectAnimator SetDuration(long duration)
		{
			base.SetDuration(duration);
			return this;
		}

		/// <summary>Sets the property (e.g. "alpha" -> Alpha) to its end value when it has a settable one.</summary>
		internal override void ApplyEnd()
		{
			if (target == null || property == null || endValue == null)
				return;
			var name = char.ToUpperInvariant(property[0]) + property.Substring(1);
			var p = target.GetType().GetProperty(name);
			if (p != null && p.CanWrite)
			{
				try
				{
					p.SetValue(target, Convert.ChangeType(endValue, p.PropertyType));
				}
				catch (InvalidCastException) { }
			}
		}
	}
}

namespace Android.Views.Animations
{
	public interface IInterpolator : Android.Animation.ITimeInterpolator { }
	public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
	{
		public AccelerateInterpolator() { }
		/// <summary>
		/// The factor is ignored, so the curve is always input squared; Android raises input to
		/// twice the factor.
		/// </summary>
		public AccelerateInterpolator(float factor) { }
		public float GetInterpolation(float input) => input * input;
	}

	public class Animation() : Java.Lang.Object
	{
		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}

		object token;


		public long Duration { get; set; } = 300;
		public bool Infinite { get; set; }

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		/// <summary>
		/// The view is never changed and only AnimationEnd is raised, unlike Android, which
		/// transforms the view while it runs.
		/// </summary>
		internal void StartOn(Android.Views.View view)
		{
			Cancel();
			if (Infinite)
				return;
			var t = token = new object();
			UiThread.PostDelayed(() =>
			{
				if (token != t)
					return;
				token = null;
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			}, Math.Max(50, Duration), t);
		}

		public void Cancel()
		{
			var t = token;
			token = null;
			if (t != null)
				UiThread.Remove((x, a) => x == t);
		}
	}

	public static class AnimationUtils
	{
		/// <summary>Reads Resources/anim/&lt;name&gt;.xml (NotFoundException when missing) for its duration and repeat.</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			var xml = ResourceTable.LoadXml("anim", id);
			var anim = new Animation();
			long duration = 0;
			foreach (var e in xml.DescendantsAndSelf())
			{
				var a = new XmlAttributeSet(e);
				var d = a.GetInt("duration", 0);
				var offset = a.GetInt("startOffset", 0);
				duration = Math.Max(duration, d + offset);
				var repeat = a.Get("repeatCount");
				if (repeat == "infinite" || repeat == "-1")
					anim.Infinite = true;
			}
			anim.Duration = duration > 0 ? duration : 300;
			return anim;
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		ImeNull = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	public class InputMethodManager() : Java.Lang.Object
	{
		/// <summary>
		/// Always returns true without hiding anything.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
	}
}
