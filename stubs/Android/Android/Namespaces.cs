// Stand-in for namespaces of Mono.Android and the support/third-party libraries that the app imports without using a
// type from them: each holds one internal marker so that its `using` resolves, as it does against the real libraries.
namespace Android.Exceptions
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Icu.Text
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Net.Wifi
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.OS.Storage
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Text.Format
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Transitions
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Support.V4.Graphics.Drawable
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Support.V7.Widget.Helper
{
	internal static class NamespaceMarker
	{
	}
}

namespace Java.Net
{
	internal static class NamespaceMarker
	{
	}
}

namespace Java.Text
{
	internal static class NamespaceMarker
	{
	}
}

namespace Com.HockeyApp
{
	internal static class NamespaceMarker
	{
	}
}

namespace HockeyApp.Android.Utils
{
	internal static class NamespaceMarker
	{
	}
}

namespace XamDroid.RefreshableLayout
{
	internal static class NamespaceMarker
	{
	}
}

namespace XamDroid.ExpandableRecyclerView.RecyclerView
{
	internal static class NamespaceMarker
	{
	}
}

namespace XamDroid.ExpandableRecyclerView.RecyclerView.Generic
{
	internal static class NamespaceMarker
	{
	}
}

namespace XamDroid.ExpandableRecyclerView.RecyclerView.Adapters
{
	internal static class NamespaceMarker
	{
	}
}
