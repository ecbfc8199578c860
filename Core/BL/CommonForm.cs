/*
 * Builds a form model from a JSON object tree in which objects are dictionaries of string to
 * object and arrays are lists of objects, and later collects the values entered into that form.
 * CommonForm.Parse reads optional commission settings and header strings, then hands each entry of
 * "Rows" to CommonRow.Parse, which hands each entry of "Items" to CommonItem.Parse.
 * CommonItem.Parse picks a concrete item class from the "Type" string, and all input items share
 * CommonInputItem.Parse<T> for their common attributes. After parsing, callers assign values with
 * SetParamValue using the lowercased parameter name, check IsValid and IsEmpty, and read Values as
 * ordered key/value pairs. CommissionInfo converts between a net amount, a commission and a gross
 * total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.DAL;

namespace Core.BL
{
	[Serializable]
	public class CommonForm
	{
		public string Title { get; set; }

		public string Prefix { get; set; }

		public string SubmitUrl { get; set; }
		/// <summary>
		/// Parse leaves this null.
		/// </summary>
		public decimal? AmountWithoutCommission;

		protected CommissionInfo _commission;
		/// <summary>
		/// Protected, so instances come from Parse; commission may be null.
		/// </summary>
		protected CommonForm(CommissionInfo commission)
		{
			this._commission = commission;
		}

		public CommissionInfo Commission { get { return this._commission; } }

		public string HiddenParameter;

		public List<CommonRow> Rows;

		/// <summary>
		/// Commission is parsed first because the constructor needs it. Title, Prefix, SubmitUrl
		/// and Hidden are optional and stay null when absent or not strings. "Rows" is read
		/// directly after CheckAttribute, with no optional test, and each entry is parsed in order.
		/// </summary>
		public static CommonForm Parse(Dictionary<string, object> jsonObject)
		{
			CommissionInfo Commission = null;
			// Context label passed to the parser so its messages can say which attribute was being
			// read.
			string commissionNowParsing = "CommonForm.Commission";
			if (BaseParser.HasOptionalAttribute(jsonObject, "Commission", typeof(Dictionary<string, object>), commissionNowParsing))
			{
				var jsonCommission = jsonObject["Commission"] as Dictionary<string, object>;
				decimal Min = default(decimal);
				decimal RateFixed = default(decimal);
				decimal RatePercent = default(decimal);
				if (BaseParser.HasOptionalAttribute(jsonCommission, "Min", typeof(double), "double"))
					Min = Convert.ToDecimal(jsonCommission["Min"]);
				if (BaseParser.HasOptionalAttribute(jsonCommission, "RateFixed", typeof(double), "double"))
					RateFixed = Convert.ToDecimal(jsonCommission["RateFixed"]);
				if (BaseParser.HasOptionalAttribute(jsonCommission, "RatePercent", typeof(double), "double"))
					RatePercent = Convert.ToDecimal(jsonCommission["RatePercent"]);
				// A CommissionInfo is created only if at least one rate is positive. For example,
				// {"Min":0,"RatePercent":0} leaves Commission null, so callers must handle a form
				// without commission.
				if (Min > 0 || RateFixed > 0 || RatePercent > 0)
					Commission = new CommissionInfo(Min, RateFixed, RatePercent);
			}
			var res = new CommonForm(Commission);

			res.Rows = new List<CommonRow>();

			string Title = null;
			if (BaseParser.HasOptionalAttribute(jsonObject, "Title", typeof(string), "string"))
				Title = Convert.ToString(jsonObject["Title"]);
			string Prefix = null;
			if (BaseParser.HasOptionalAttribute(jsonObject, "Prefix", typeof(string), "string"))
				Prefix = Convert.ToString(jsonObject["Prefix"]);
			string submitUrl = null;
			if (BaseParser.HasOptionalAttribute(jsonObject, "SubmitUrl", typeof(string), "string"))
				submitUrl = Convert.ToString(jsonObject["SubmitUrl"]);
			res.Title = Title;
			res.Prefix = Prefix;
			res.SubmitUrl = submitUrl;
			BaseParser.CheckAttribute(jsonObject, "Rows", typeof(List<object>), "string");
			// Starts at -1 so the first increment gives index 0, which produces labels like
			// "CommonForm.Rows[0]".
			int nRows = -1;
			foreach (var jsonRow in jsonObject["Rows"] as List<object>)
			{
				nRows++;
				var rowNowParsing = string.Format("CommonForm.Rows[{0}]", nRows);
				// A row entry that is not an object arrives as null through the "as" cast.
				res.Rows.Add(CommonRow.Parse(jsonRow as Dictionary<string, object>, rowNowParsing));
			}
			if (BaseParser.HasOptionalAttribute(jsonObject, "Hidden", typeof(string), "string"))
				res.HiddenParameter = Convert.ToString(jsonObject["Hidden"]);

			return res;
		}

		/// <summary>
		/// True only when every row is valid; a form with no rows counts as valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				foreach (var row in Rows)
				{
					if (!row.IsValid)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// True when no row holds a value; a form with no rows counts as empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				foreach (var row in Rows)
				{
					if (!row.IsEmpty)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Only the first row that contains the parameter is updated. Names are compared exactly
		/// against Param, which Parse lowercases, so ParamName must be lowercase to be found.
		/// Throws KeyNotFoundException when no row matches.
		/// </summary>
		public void SetParamValue(string ParamName, object ParamValue)
		{
			foreach (var row in Rows)
			{
				if (row.ContainsParam(ParamName))
				{
					row.SetParamValue(ParamName, ParamValue);
					return;
				}
			}
			throw new KeyNotFoundException(string.Format("Параметр [{0}] не найден.", ParamName));
		}

		/// <summary>
		/// Builds a new list on each read. Rows and items append in form order, so hidden
		/// parameters appear next to the item that declares them.
		/// </summary>
		public List<KeyValuePair<string, string>> Values
		{
			get
			{
				var res = new List<KeyValuePair<string, string>>();
				foreach (var row in Rows)
					row.PutValues(res);
				return res;
			}
		}

		/// <summary>
		/// Commission rule set: a percentage of the gross total plus a fixed fee, never less than
		/// Min.
		/// </summary>
		public class CommissionInfo
		{
			public decimal RatePercent { get; private set; }
			public decimal RateFixed { get; private set; }
			public decimal Min { get; private set; }

			public CommissionInfo(decimal min, decimal rateFixed, decimal ratePercent)
			{
				Min = min;
				RateFixed = rateFixed;
				RatePercent = ratePercent;
			}

			/// <summary>
			/// Grosses up the amount so that RatePercent of the result plus RateFixed covers the
			/// commission, floored at Min, without rounding. Example: amount 100, RateFixed 0,
			/// RatePercent 2, Min 1 gives 100*100/98 = 102.0408…, so the commission is 2.0408… and
			/// the total is 102.0408…. A RatePercent of 100 makes the divisor zero, and decimal
			/// division then throws DivideByZeroException.
			/// </summary>
			public decimal GetTotal(decimal amount)
			{
				if (amount <= 0) return 0;
				decimal commission = Math.Max((amount + RateFixed) * 100 / (100 - RatePercent) - amount, Min);
				return amount + commission;
			}

			/// <summary>
			/// Same commission as GetTotal, returned without the amount; non-positive amounts give
			/// 0.
			/// </summary>
			public decimal GetComissionByAmount(decimal amount)
			{
				if (amount <= 0) return 0;
				return Math.Max((amount + RateFixed) * 100 / (100 - RatePercent) - amount, Min);
			}

			/// <summary>
			/// Works forward from a gross total and rounds to 2 places. Example: total 102.04 at 2%
			/// with Min 1 gives max(2.0408, 1), which rounds to 2.04.
			/// </summary>
			public decimal GetComissionByTotal(decimal total)
			{
				if (total <= 0) return 0;
				return Math.Round(Math.Max(total * RatePercent / 100 + RateFixed, Min), 2);
			}

			/// <summary>
			/// Inverse of GetTotal, rounded to 2 places, with no guard on total. Example: total
			/// 102.04 at 2%, RateFixed 0, Min 1 gives 102.04 − 2.0408 = 99.9992, which rounds to
			/// 100.00. A result of zero or less is returned as null. Math.Round uses banker's
			/// rounding by default.
			/// </summary>
			public decimal? GetAmount(decimal total)
			{
				decimal comission = total * RatePercent / 100 + RateFixed;
				decimal amount = Math.Round(total - Math.Max(comission, Min),2);
				return amount > 0 ? (decimal?)amount : null;
			}
		}

		/// <summary>
		/// Base of every row item. Its defaults (valid, empty, matching no parameter, emitting
		/// nothing) are what a LabelItem keeps.
		/// </summary>
		public abstract class CommonItem
		{
			public double Weight = 1.0;

			/// <summary>
			/// Dispatches on the required "Type" string. "text" and "password" share TextInputItem,
			/// and "select" and "radio" share SelectInputItem. Any other value, including a
			/// different letter case, throws.
			/// </summary>
			public static CommonItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				BaseParser.CheckAttribute(jsonItem, "Type", typeof(string), nowParsing);
				string type = Convert.ToString(jsonItem["Type"]);
				switch (type)
				{
					case "text":
					case "password":
						return TextInputItem.Parse(jsonItem, nowParsing);
					case "number":
						return NumberInputItem.Parse(jsonItem, nowParsing);
					case "phone":
						return PhoneInputItem.Parse(jsonItem, nowParsing);
					case "amount":
						return AmountInputItem.Parse(jsonItem, nowParsing);
					case "select":
					case "radio":
						return SelectInputItem.Parse(jsonItem, nowParsing);
					case "label":
						return LabelItem.Parse(jsonItem, nowParsing);
					case "button":
						return ButtonItem.Parse(jsonItem, nowParsing);
					case "checkbox":
						return CheckboxItem.Parse(jsonItem, nowParsing);
					case "captcha":
						return CaptchaInputItem.Parse(jsonItem, nowParsing);
					case "hidden":
						return HiddenInputItem.Parse(jsonItem, nowParsing);
				}
				throw new Exception(string.Format("Тип элемента формы [{0}] не поддерживается.", type));
			}

			public virtual bool IsValid { get { return true; } }

			public virtual bool IsEmpty { get { return true; } }

			public virtual bool ContainsParam(string ParamName)
			{
				return false;
			}

			public virtual void SetParamValue(object ParamValue) { }

			public virtual void PutValue(List<KeyValuePair<string, string>> res) { }

		}

		/// <summary>
		/// Input with a string value that is always valid.
		/// </summary>
		public class ButtonItem : CommonInputItem
		{
			/// <summary>
			/// The default value is typed as string, so Activator.CreateInstance finds this
			/// constructor only for a string or absent JSON DefaultValue.
			/// </summary>
			public ButtonItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}
			public static ButtonItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				return CommonInputItem.Parse<ButtonItem>(jsonItem, nowParsing);
			}

			/// <summary>
			/// PutValue calls this only when the item is not empty, so Value is non-null here.
			/// </summary>
			protected override string _getValue()
			{
				return Value.ToString();
			}
			protected override Type _getValueType()
			{
				return typeof(string);
			}

			protected override bool _isValid()
			{
				return true;
			}
		}

		/// <summary>
		/// Input whose value type is reported as bool.
		/// </summary>
		public class CheckboxItem : CommonInputItem
		{
			/// <summary>
			/// The default value is typed as object, so a string, long or bool JSON default all
			/// match this constructor.
			/// </summary>
			public CheckboxItem(string Param, bool IsOptional, object defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}
			public static CheckboxItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				return CommonInputItem.Parse<CheckboxItem>(jsonItem, nowParsing);
			}

			/// <summary>
			/// For a bool value this yields "True" or "False".
			/// </summary>
			protected override string _getValue()
			{
				return Value.ToString();
			}
			protected override Type _getValueType()
			{
				return typeof(bool);
			}

			protected override bool _isValid()
			{
				return true;
			}
		}

		/// <summary>
		/// Display-only text: it never matches a parameter and adds no values.
		/// </summary>
		public class LabelItem : CommonItem
		{
			public string Text;
			public bool Bold;
			public LabelItem(string Text)
			{
				this.Text = Text;
			}

			/// <summary>
			/// Text is required and Bold is optional. When "Html" is present and false, the text is
			/// replaced with an empty string; when it is true or absent, the text is kept.
			/// </summary>
			public static LabelItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				string Text;
				bool Bold = false;
				Core.DAL.BaseParser.CheckAttribute(jsonItem, "Text", typeof(string), nowParsing);
				Text = Convert.ToString(jsonItem["Text"]);
				if (BaseParser.HasOptionalAttribute(jsonItem, "Bold", typeof(bool), nowParsing))
					Bold = Convert.ToBoolean(jsonItem["Bold"]);
				if (BaseParser.HasOptionalAttribute(jsonItem, "Html", typeof(bool), nowParsing) && !(bool)jsonItem["Html"])
					Text = "";

				return new LabelItem(Text) { Bold = Bold };
			}
		}

		/// <summary>
		/// Shared base of all value-carrying items. The value and its presence flag change together
		/// through the Value setter. IsValid defers to the subclass only when a value is present;
		/// when the item is empty, validity equals IsOptional.
		/// </summary>
		public abstract class CommonInputItem : CommonItem
		{
			private Dictionary<string, string> _hiddenParams;

			/// <summary>
			/// Extra key/value pairs that PutValue emits whether or not the item itself has a
			/// value.
			/// </summary>
			public Dictionary<string, string> HiddenParams
			{
				get { return _hiddenParams; }
				protected set { _hiddenParams = value; }
			}

			public Regex RegularExpression;
			public string Param;
			public string Placeholder;
			public string InputHint;

			public bool IsOptional;
			public string Help;

			/// <summary>
			/// Writing this field directly bypasses _hasValue; assign through Value instead.
			/// </summary>
			protected object _value;

			public object Value
			{
				get { return _value; }
				set
				{
					_value = value;
					// Null clears the value, so IsEmpty becomes true again.
					_hasValue = value != null;
				}
			}

			protected bool _hasValue;
			/// <summary>
			/// Set only in the constructor; Parse also copies it into Value.
			/// </summary>
			protected object _defaultValue;

			public object DefaultValue { get { return _defaultValue; } }

			public override bool IsEmpty { get { return !_hasValue; } }

			public override bool IsValid
			{
				get
				{
					if (!IsEmpty)
						return _isValid();
					return IsOptional;
				}
			}

			protected abstract bool _isValid();

			protected abstract string _getValue();

			public CommonInputItem(string param, bool isOptional, object defaultValue, double weight, string placeholder)
			{
				Param = param;
				IsOptional = isOptional;
				Weight = weight;
				Placeholder = placeholder;
				_defaultValue = defaultValue;
			}

			/// <summary>
			/// Reads the attributes shared by all input types, then builds T through a public
			/// constructor whose parameters are, in order, string, bool, default value, double and
			/// string. The remaining fields are assigned after construction. T must derive from
			/// CommonInputItem, because the result is cast to it.
			/// </summary>
			public static T Parse<T>(Dictionary<string, object> jsonInputItem, string nowParsing)
			{
				try
				{
					BaseParser.CheckAttribute(jsonInputItem, "Param", typeof(string), nowParsing);
					// Lowercased, so every later lookup by name must use lowercase.
					string Param = ((string)jsonInputItem["Param"]).ToLower();
					Regex RegularExpression = null;
					bool IsOptional = false;
					if (BaseParser.HasOptionalAttribute(jsonInputItem, "IsOptional", typeof(bool), nowParsing))
						IsOptional = (bool)jsonInputItem["IsOptional"];
					Dictionary<string, string> HiddenParams = null;
					if (BaseParser.HasOptionalAttribute(jsonInputItem, "HiddenParams", typeof(Dictionary<string, object>), nowParsing))
					{
						HiddenParams = new Dictionary<string, string>();
						// Only entries whose value is an object with a string "Text" are kept,
						// mapped from the key to that text; other entries are skipped silently.
						foreach (var item in jsonInputItem["HiddenParams"] as Dictionary<string, object>)
						{
							if (item.Value is Dictionary<string, object>)
								if (BaseParser.HasOptionalAttribute(item.Value, "Text", typeof(string), nowParsing + ".HiddenParams." + item.Key))
									HiddenParams.Add(item.Key, Convert.ToString((item.Value as Dictionary<string, object>)["Text"]));
						}
					}
					// Items without "Weight" keep 1, the same as the base field default.
					double Weight = 1;
					if (BaseParser.HasOptionalAttribute(jsonInputItem, "Weight", typeof(double), nowParsing))
						Weight = Convert.ToDouble(jsonInputItem["Weight"]);
					string Placeholder = null;
					string Help = string.Empty;
					// Placeholder, Help and InputHint each accept either a plain string or an
					// object carrying "Text"; any other JSON type is ignored. Help falls back to
					// an empty string, while the other two fall back to null.
					if (jsonInputItem.ContainsKey("Placeholder"))
					{
						var tDefault = jsonInputItem["Placeholder"].GetType();
						if (tDefault == typeof(string))
						{
							if (BaseParser.HasOptionalAttribute(jsonInputItem, "Placeholder", typeof(string), nowParsing))
								Placeholder = Convert.ToString(jsonInputItem["Placeholder"]);
						}
						else if (tDefault == typeof(Dictionary<string, object>))
						{
							if (BaseParser.HasOptionalAttribute((jsonInputItem["Placeholder"] as Dictionary<string, object>), "Text", typeof(string), nowParsing))
								Placeholder = Convert.ToString((jsonInputItem["Placeholder"] as Dictionary<string, object>)["Text"]);
						}
					}
					if (jsonInputItem.ContainsKey("Help"))
					{
						var tHelp = jsonInputItem["Help"].GetType();
						if (tHelp == typeof(string))
						{
							if (BaseParser.HasOptionalAttribute(jsonInputItem, "Help", typeof(string), nowParsing))
								Help = Convert.ToString(jsonInputItem["Help"]);
						}
						else if (tHelp == typeof(Dictionary<string, object>))
						{
							if (BaseParser.HasOptionalAttribute((jsonInputItem["Help"] as Dictionary<string, object>), "Text", typeof(string), nowParsing))
								Help = Convert.ToString((jsonInputItem["Help"] as Dictionary<string, object>)["Text"]);
						}
					}
					// Only string, long and bool defaults are kept; a fractional number or an
					// object leaves the default null. The long path goes through decimal and back,
					// so the value is unchanged.
					object DefaultValueData = null;
					if (jsonInputItem.ContainsKey("DefaultValue"))
					{
						if (jsonInputItem["DefaultValue"] is string)
							DefaultValueData = Convert.ToString(jsonInputItem["DefaultValue"]);
						if (jsonInputItem["DefaultValue"] is long)
							DefaultValueData = (long)Convert.ToDecimal(jsonInputItem["DefaultValue"]);
						if (jsonInputItem["DefaultValue"] is bool)
							DefaultValueData = Convert.ToBoolean(jsonInputItem["DefaultValue"]);
					}
					// The pattern is used as given, so IsMatch accepts a match anywhere in the
					// value unless the pattern itself is anchored. An invalid pattern makes the
					// Regex constructor throw ArgumentException.
					if (BaseParser.HasOptionalAttribute(jsonInputItem, "RegularExpression", typeof(string), nowParsing))
						RegularExpression = new Regex(Convert.ToString(jsonInputItem["RegularExpression"]));
					string InputHint = null;
					if (jsonInputItem.ContainsKey("InputHint"))
					{
						var tInputHint = jsonInputItem["InputHint"].GetType();
						if (tInputHint == typeof(string))
						{
							if (BaseParser.HasOptionalAttribute(jsonInputItem, "InputHint", typeof(string), nowParsing))
								InputHint = Convert.ToString(jsonInputItem["InputHint"]);
						}
						else if (tInputHint == typeof(Dictionary<string, object>))
						{
							if (BaseParser.HasOptionalAttribute(jsonInputItem["InputHint"], "Text", typeof(string), nowParsing))
								InputHint = Convert.ToString((jsonInputItem["InputHint"] as Dictionary<string, object>)["Text"]);
						}
					}

					// If DefaultValueData does not fit the type's constructor, for example a long
					// passed to a string parameter, no constructor matches and creation throws.
					var res = (T)Activator.CreateInstance(typeof(T), Param, IsOptional, DefaultValueData, Weight, Placeholder);
					var ci = (res as CommonInputItem);
					ci.RegularExpression = RegularExpression;
					ci.HiddenParams = HiddenParams;
					// A non-null default makes the freshly parsed item non-empty; a null default
					// leaves it empty.
					ci.SetParamValue(DefaultValueData);
					ci.InputHint = InputHint;
					ci.Help = Help;
					return res;
				}
				catch (Exception)
				{
					throw;
				}
			}

			/// <summary>
			/// Exact, case-sensitive comparison with the lowercased Param.
			/// </summary>
			public override bool ContainsParam(string ParamName)
			{
				return Param == ParamName;
			}

			/// <summary>
			/// The item's own pair is added only when a value is present and valid. Hidden pairs
			/// are always added. For example, an empty optional item with HiddenParams {a:"1"}
			/// contributes only ("a","1").
			/// </summary>
			public override void PutValue(List<KeyValuePair<string, string>> res)
			{
				if (!IsEmpty && IsValid)
					res.Add(new KeyValuePair<string, string>(Param, _getValue()));
				if (HiddenParams != null)
					foreach (var item in HiddenParams)
						res.Add(new KeyValuePair<string, string>(item.Key, item.Value));

			}

			/// <summary>
			/// Base reports string; subclasses report bool, decimal or the runtime type of the
			/// value.
			/// </summary>
			protected virtual Type _getValueType()
			{
				return typeof(string);
			}


			public override void SetParamValue(object ParamValue)
			{
				// Both branches store ParamValue, so null empties the item and anything else fills
				// it.
				Value = (ParamValue == null) ? null : ParamValue;
			}

			public override string ToString()
			{
				return string.Format("class {0} Param: {1} Value: {2}", base.GetType().Name, Param, Value);
			}
		}

		/// <summary>
		/// Free-text input, used for both "text" and "password" items.
		/// </summary>
		public class TextInputItem : CommonInputItem
		{
			public enum KeyboardTypeEnum
			{
				All,
				Numeric
			}
			public KeyboardTypeEnum KeyboardType;

			/// <summary>
			/// Stays 0 when the JSON omits it.
			/// </summary>
			public long MaxTextLength;
			public List<string> Autocomplete = new List<string>();

			private bool _isPassword;
			public bool IsPassword
			{
				get { return _isPassword; }
				protected set { _isPassword = value; }
			}

			public TextInputItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}

			public static TextInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				var res = CommonInputItem.Parse<TextInputItem>(jsonItem, nowParsing);
				// Only "numeric" selects Numeric. Any other string, or a missing attribute, leaves
				// All, which is the enum's zero value.
				if (BaseParser.HasOptionalAttribute(jsonItem, "KeyboardType", typeof(string), nowParsing))
				{
					string KeyboardTypeString = (string)jsonItem["KeyboardType"];
					switch (KeyboardTypeString)
					{
						case "text":
							res.KeyboardType = KeyboardTypeEnum.All;
							break;
						case "numeric":
							res.KeyboardType = KeyboardTypeEnum.Numeric;
							break;
						default:
							res.KeyboardType = KeyboardTypeEnum.All;
							break;
					}
				}
				// The direct cast needs a boxed long, which is the type the optional check asks
				// for.
				if (BaseParser.HasOptionalAttribute(jsonItem, "MaxTextLength", typeof(long), nowParsing))
					res.MaxTextLength = (long)jsonItem["MaxTextLength"];
				// "Type" was already checked by CommonItem.Parse before dispatch.
				if ((string)jsonItem["Type"] == "password")
					res.IsPassword = true;
				// Each suggestion is an object whose "Value" string is appended in list order.
				if (BaseParser.HasOptionalAttribute(jsonItem, "Autocomplete", typeof(List<object>), nowParsing))
					foreach (object item in jsonItem["Autocomplete"] as List<object>)
						res.Autocomplete.Add((string)(item as Dictionary<string, object>)["Value"]);

				return res;
			}

			/// <summary>
			/// Without a pattern, a value is valid unless it is null, empty or whitespace; with a
			/// pattern, IsMatch decides. Value must be a string, or the cast throws
			/// InvalidCastException.
			/// </summary>
			protected override bool _isValid()
			{
				if (RegularExpression == null)
					return !string.IsNullOrWhiteSpace((string)Value);
				return RegularExpression.IsMatch((string)Value);
			}

			protected override string _getValue()
			{
				if (!IsEmpty)
					return Convert.ToString(Value);
				return null;
			}

			protected override Type _getValueType()
			{
				return typeof(string);
			}


		}

		/// <summary>
		/// Captcha input that carries the image and an optional reload address.
		/// </summary>
		public class CaptchaInputItem : CommonInputItem
		{
			private string _imageBase64;
			public string ImageBase64
			{
				get { return _imageBase64; }
				set { _imageBase64 = value; }
			}

			private string _reloadUrl;
			public string ReloadUrl
			{
				get { return _reloadUrl; }
				protected set { _reloadUrl = value; }
			}

			public CaptchaInputItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}

			public static CaptchaInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				var res = CommonInputItem.Parse<CaptchaInputItem>(jsonItem, nowParsing);
				if (BaseParser.HasOptionalAttribute(jsonItem, "ImageBase64", typeof(string), nowParsing))
				{
					var src = Convert.ToString(jsonItem["ImageBase64"]);
					// For a data URI such as "data:image/png;base64,XXXX", only the text after the
					// last ";base64," is kept; any other string is stored as is.
					if (src.Contains(";base64,"))
						res.ImageBase64 = src.Split(new string[] { ";base64," }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
					else
						res.ImageBase64 = src;
				}
				if (BaseParser.HasOptionalAttribute(jsonItem, "ReloadUrl", typeof(string), nowParsing))
					res.ReloadUrl = Convert.ToString(jsonItem["ReloadUrl"]);
				return res;
			}

			protected override bool _isValid()
			{
				if (RegularExpression == null)
					return !string.IsNullOrWhiteSpace((string)Value);
				return RegularExpression.IsMatch((string)Value);
			}

			protected override string _getValue()
			{
				if (!IsEmpty)
					return Convert.ToString(Value);
				return null;
			}
		}

		/// <summary>
		/// Input that accepts a value of any type, so its default is typed as object.
		/// </summary>
		public class HiddenInputItem : CommonInputItem
		{
			public HiddenInputItem(string Param, bool IsOptional, object defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}
			public static HiddenInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				return CommonInputItem.Parse<HiddenInputItem>(jsonItem, nowParsing);
			}

			/// <summary>
			/// Without a pattern, any non-null value passes. With a pattern, only a string value is
			/// tested; any other type fails.
			/// </summary>
			protected override bool _isValid()
			{
				if (RegularExpression == null)
					return Value != null;
				return (Value is string) && RegularExpression.IsMatch((string)Value);
			}

			protected override string _getValue()
			{
				if (!IsEmpty)
					return Convert.ToString(Value);
				return null;
			}

			/// <summary>
			/// Reports the runtime type of the current value, or null when the item is empty.
			/// </summary>
			protected override Type _getValueType()
			{
				var value = Value;
				return (value == null) ? null : value.GetType();
			}
		}

		/// <summary>
		/// Number entered as text: the value is kept and validated as a string, like TextInputItem.
		/// </summary>
		public class NumberInputItem : CommonInputItem
		{
			public long MaxTextLength;
			public NumberInputItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}

			public static NumberInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				var res = CommonInputItem.Parse<NumberInputItem>(jsonItem, nowParsing);
				if (BaseParser.HasOptionalAttribute(jsonItem, "MaxTextLength", typeof(long), nowParsing))
					res.MaxTextLength = (long)jsonItem["MaxTextLength"];

				return res;
			}

			protected override bool _isValid()
			{
				if (RegularExpression == null)
					return !string.IsNullOrWhiteSpace((string)Value);
				return RegularExpression.IsMatch((string)Value);
			}

			protected override string _getValue()
			{
				if (!IsEmpty)
					return Convert.ToString(Value);
				return null;
			}
		}

		/// <summary>
		/// Phone input; the value is a string and validation mirrors TextInputItem.
		/// </summary>
		public class PhoneInputItem : CommonInputItem
		{
			public PhoneInputItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}

			public static PhoneInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				return CommonInputItem.Parse<PhoneInputItem>(jsonItem, nowParsing);
			}

			protected override bool _isValid()
			{
				if (RegularExpression == null)
					return !string.IsNullOrWhiteSpace((string)Value);
				return RegularExpression.IsMatch((string)Value);
			}

			protected override string _getValue()
			{
				if (!IsEmpty)
					return Convert.ToString(Value);
				return null;
			}
		}

		/// <summary>
		/// Monetary input with optional inclusive bounds and a currency code.
		/// </summary>
		public class AmountInputItem : CommonInputItem
		{
			public decimal? Minimum;
			public decimal? Maximum;
			public string Currency;

			public AmountInputItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
			}

			public static AmountInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				var res = CommonInputItem.Parse<AmountInputItem>(jsonItem, nowParsing);
				if (BaseParser.HasOptionalAttribute(jsonItem, "Min", typeof(decimal), nowParsing))
					res.Minimum = Convert.ToDecimal(jsonItem["Min"]);
				if (BaseParser.HasOptionalAttribute(jsonItem, "Max", typeof(decimal), nowParsing))
					res.Maximum = Convert.ToDecimal(jsonItem["Max"]);
				if (BaseParser.HasOptionalAttribute(jsonItem, "Currency", typeof(string), nowParsing))
					res.Currency = Convert.ToString(jsonItem["Currency"]);
				return res;
			}


			/// <summary>
			/// Same rule as the base: an empty item is valid only if optional; otherwise the bounds
			/// decide.
			/// </summary>
			public override bool IsValid
			{
				get
				{
					if (!IsEmpty)
						return _isValid();
					return IsOptional;
				}
			}

			/// <summary>
			/// Unboxes Value as decimal, so callers must assign a decimal; a string or long value
			/// throws InvalidCastException. Both bounds are inclusive: with Min 10, a value of 10
			/// passes and 9.99 fails.
			/// </summary>
			protected override bool _isValid()
			{
				if (Minimum.HasValue && (decimal)Value < Minimum.Value)
					return false;
				if (Maximum.HasValue && (decimal)Value > Maximum.Value)
					return false;
				return true;
			}

			protected override string _getValue()
			{
				// Formats with the shared DOUBLE_FORMAT pattern, so the decimal is written the
				// same way as in that source.
				return ((decimal)Value).ToString(Core.DL.BaseSource.DOUBLE_FORMAT);
			}

			protected override Type _getValueType()
			{
				return typeof(decimal);
			}
		}

		/// <summary>
		/// Choice input from a fixed list of options, used for both "select" and "radio".
		/// </summary>
		public class SelectInputItem : CommonInputItem
		{
			public List<OptionItem> Options;

			private bool _isRadio;
			public bool IsRadio
			{
				get { return _isRadio; }
				protected set { _isRadio = value; }
			}

			public SelectInputItem(string Param, bool IsOptional, string defaultValue, double Weight, string Placeholder)
				: base(Param, IsOptional, defaultValue, Weight, Placeholder)
			{
				Options = new List<OptionItem>();
			}

			public static SelectInputItem Parse(Dictionary<string, object> jsonItem, string nowParsing)
			{
				// "Options" is required, and each option is parsed with the item's own context
				// label.
				var res = CommonInputItem.Parse<SelectInputItem>(jsonItem, nowParsing);
				BaseParser.CheckAttribute(jsonItem, "Options", typeof(List<object>), nowParsing);
				foreach (object option in jsonItem["Options"] as List<object>)
					res.Options.Add(OptionItem.Parse(option as Dictionary<string, object>, nowParsing));
				if ((string)jsonItem["Type"] == "radio")
					res.IsRadio = true;
				return res;
			}

			/// <summary>
			/// The value's string form must equal one option's Value exactly, with case-sensitive
			/// comparison.
			/// </summary>
			protected override bool _isValid()
			{
				if (!IsEmpty)
					return Options.Select(a => a.Value).Contains(Convert.ToString(Value));
				return IsOptional;
			}

			protected override string _getValue()
			{
				return Convert.ToString(Value);
			}

			protected override Type _getValueType()
			{
				return typeof(string);
			}


			/// <summary>
			/// One choice: Value is what is submitted, and Text is what is shown.
			/// </summary>
			public class OptionItem
			{
				public string Value;
				public string Text;
				public bool IsDefault;

				public OptionItem(string Value, string Text, bool IsDefault)
				{
					this.Value = Value;
					this.Text = Text;
					this.IsDefault = IsDefault;
				}

				public static OptionItem Parse(Dictionary<string, object> jsonOption, string nowParsing)
				{
					bool IsDefault = false;
					// Value and Text are required; IsDefault is optional and defaults to false.
					Core.DAL.BaseParser.CheckAttribute(jsonOption, "Value", typeof(string), nowParsing);
					Core.DAL.BaseParser.CheckAttribute(jsonOption, "Text", typeof(string), nowParsing);
					if (BaseParser.HasOptionalAttribute(jsonOption, "IsDefault", typeof(bool), nowParsing))
						IsDefault = (bool)jsonOption["IsDefault"];
					return new OptionItem(Convert.ToString(jsonOption["Value"]), Convert.ToString(jsonOption["Text"]), IsDefault);
				}

				public override string ToString()
				{
					return Text;
				}
			}
		}

		/// <summary>
		/// One line of the form: an optional label followed by items in order.
		/// </summary>
		public class CommonRow
		{
			public LabelItem Label;
			public List<CommonItem> Items;

			public CommonRow(LabelItem Label, List<CommonItem> Items)
			{
				this.Label = Label;
				this.Items = Items;
			}

			public override string ToString()
			{
				return string.Format("class {0} Label text: {1}", base.GetType().Name, Label.Text);
			}


			/// <summary>
			/// "Label" is optional, while "Items" is read directly after CheckAttribute. Each item
			/// gets a context such as "CommonForm.Rows[1][0]", built from the row context and the
			/// item index.
			/// </summary>
			public static CommonRow Parse(Dictionary<string, object> jsonRow, string nowParsingRow)
			{
				LabelItem Label = null;
				List<CommonItem> blocks = new List<CommonItem>();
				if (BaseParser.HasOptionalAttribute(jsonRow, "Label", typeof(Dictionary<string, object>), nowParsingRow))
					Label = LabelItem.Parse(jsonRow["Label"] as Dictionary<string, object>, nowParsingRow + ".Label");
				Core.DAL.BaseParser.CheckAttribute(jsonRow, "Items", typeof(List<object>), nowParsingRow);
				// "IsEmpty": true blanks the label text of a row that has one.
				if (BaseParser.HasOptionalAttribute(jsonRow, "IsEmpty", typeof(bool), nowParsingRow))
					if ((bool)jsonRow["IsEmpty"] && Label != null)
						Label.Text = "";

				int i = -1;
				foreach (var jsonBlock in jsonRow["Items"] as List<object>)
				{
					i++;
					var blockNowParsing = string.Format("[{0}]", i);
					blocks.Add(CommonItem.Parse(jsonBlock as Dictionary<string, object>, nowParsingRow + blockNowParsing));
				}
				return new CommonRow(Label, blocks);
			}

			/// <summary>
			/// True only when every item is valid; the label is not considered, and a row with no
			/// items is valid.
			/// </summary>
			public bool IsValid
			{
				get
				{
					foreach (var item in Items)
					{
						if (!item.IsValid)
							return false;
					}
					return true;
				}
			}

			/// <summary>
			/// True when no item holds a value; labels and other non-input items always count as
			/// empty.
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					foreach (var item in Items)
					{
						if (!item.IsEmpty)
							return false;
					}
					return true;
				}
			}

			public bool ContainsParam(string ParamName)
			{
				foreach (var item in Items)
				{
					if (item.ContainsParam(ParamName))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Same first-match rule as CommonForm.SetParamValue, applied within one row.
			/// </summary>
			public void SetParamValue(string ParamName, object ParamValue)
			{
				foreach (var item in Items)
				{
					if (item.ContainsParam(ParamName))
					{
						item.SetParamValue(ParamValue);
						return;
					}
				}
				throw new KeyNotFoundException(string.Format("Параметр [{0}] не найден.", ParamName));
			}

			/// <summary>
			/// Appends each item's pairs in item order to the caller's list.
			/// </summary>
			public void PutValues(List<KeyValuePair<string, string>> res)
			{
				foreach (var item in Items)
					item.PutValue(res);
			}
		}

	}
}
