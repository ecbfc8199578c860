#pragma warning disable 1591

namespace MonoDroid.Pagination {
	
	
	/// <summary>
	///  Fake class containing Android resource reference definitions.
	///  <para>
	///  All property accesses are preprocessed into a resource ID (int).
	///  The main reason to supply this class is to provide a compile time
	///  type checking instead of runtime checks that are impossible if
	///  only builtin resource ID - integers are used directly.
	///  </para>
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public class Attribute {
			
			static Attribute() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			// aapt resource value: 0x7f010000
			public static int pagination_active_page_text;
			
			// aapt resource value: 0x7f010001
			public static int pagination_available_page_text;
			
			// aapt resource value: 0x7f010002
			public static int pagination_text_selector;
			
			// aapt resource value: 0x7f010003
			public static int pagination_unavailable_page_text;
			
			static Color() {
				pagination_active_page_text = 2130771968;
				pagination_available_page_text = 2130771969;
				pagination_text_selector = 2130771970;
				pagination_unavailable_page_text = 2130771971;
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public static int buttons;
			
			// aapt resource value: 0x7f020001
			public static int container;
			
			// aapt resource value: 0x7f020002
			public static int page_buttons;
			
			static Drawable() {
				buttons = 2130837504;
				container = 2130837505;
				page_buttons = 2130837506;
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f030000
			public static int btn1;
			
			// aapt resource value: 0x7f030001
			public static int btn2;
			
			// aapt resource value: 0x7f030002
			public static int btn3;
			
			// aapt resource value: 0x7f030003
			public static int btn4;
			
			// aapt resource value: 0x7f030004
			public static int btn5;
			
			// aapt resource value: 0x7f030005
			public static int btnNext;
			
			// aapt resource value: 0x7f030006
			public static int btnPrev;
			
			// aapt resource value: 0x7f030008
			public static int spinnerTarget;
			
			// aapt resource value: 0x7f030007
			public static int spPages;
			
			// aapt resource value: 0x7f030009
			public static int view1;
			
			// aapt resource value: 0x7f03000a
			public static int view2;
			
			// aapt resource value: 0x7f03000b
			public static int view3;
			
			// aapt resource value: 0x7f03000c
			public static int view4;
			
			static Id() {
				btn1 = 2130903040;
				btn2 = 2130903041;
				btn3 = 2130903042;
				btn4 = 2130903043;
				btn5 = 2130903044;
				btnNext = 2130903045;
				btnPrev = 2130903046;
				spinnerTarget = 2130903048;
				spPages = 2130903047;
				view1 = 2130903049;
				view2 = 2130903050;
				view3 = 2130903051;
				view4 = 2130903052;
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f040000
			public static int page_spinner;
			
			// aapt resource value: 0x7f040001
			public static int pagination;
			
			static Layout() {
				page_spinner = 2130968576;
				pagination = 2130968577;
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f050000
			public static int app_name;
			
			static String() {
				app_name = 2131034112;
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
