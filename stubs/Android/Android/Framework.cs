// Stand-in for the framework constants of Mono.Android: Android.Resource (android.R) and Android.Manifest.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Color
		{
			public const int HoloBlueDark = 17170451;
			public const int HoloBlueLight = 17170450;
			public const int HoloOrangeLight = 17170456;
			public const int HoloRedLight = 17170454;
			public const int HoloGreenLight = 17170452;
			public const int White = 17170443;
			public const int Black = 17170444;
			public const int Transparent = 17170445;
		}

		public sealed class Drawable
		{
			public const int IcDialogAlert = 17301543;
			public const int IcDialogInfo = 17301659;
		}

		public sealed class Id
		{
			public const int Content = 16908290;
			public const int Empty = 16908292;
			public const int List = 16908298;
			public const int Message = 16908299;
			public const int Text1 = 16908308;
			public const int Text2 = 16908309;
			public const int Title = 16908310;
			public const int Button1 = 16908313;
			public const int Button2 = 16908314;
			public const int Button3 = 16908315;
			public const int Home = 16908332;
		}

		public sealed class Layout
		{
			public const int SimpleListItem1 = 17367043;
			public const int SimpleListItem2 = 17367044;
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
			public const int SimpleDropDownItem1Line = 17367050;
			public const int SimpleListItemSingleChoice = 17367055;
		}

		public sealed class String
		{
			public const int Cancel = 17039360;
			public const int No = 17039369;
			public const int Ok = 17039370;
			public const int Yes = 17039379;
		}
	}

	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}
