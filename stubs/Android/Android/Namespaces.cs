// Stand-in for namespaces of Mono.Android and the support/third-party libraries that the app imports without using a
// type from them: each holds one internal marker so that its `using` resolves, as it does against the real libraries.
namespace Android.Exceptions
{
	internal record NamespaceMarker;
}

namespace Android.Icu.Text
{
	internal record NamespaceMarker;
}

namespace Android.Net.Wifi
{
	internal record NamespaceMarker;
}

namespace Android.OS.Storage
{
	internal record NamespaceMarker;
}

namespace Android.Text.Format
{
	internal record NamespaceMarker;
}

namespace Android.Transitions
{
	internal record NamespaceMarker;
}

namespace Android.Support.V4.Graphics.Drawable
{
	internal record NamespaceMarker;
}

namespace Android.Support.V7.Widget.Helper
{
	internal record NamespaceMarker;
}

namespace Java.Net
{
	internal record NamespaceMarker;
}

namespace Java.Text
{
	internal record NamespaceMarker;
}

namespace Com.HockeyApp
{
	internal record NamespaceMarker;
}

namespace HockeyApp.Android.Utils
{
	internal record NamespaceMarker;
}

namespace XamDroid.RefreshableLayout
{
	internal record NamespaceMarker;
}

namespace XamDroid.ExpandableRecyclerView.RecyclerView
{
	internal record NamespaceMarker;
}

namespace XamDroid.ExpandableRecyclerView.RecyclerView.Generic
{
	internal record NamespaceMarker;
}

namespace XamDroid.ExpandableRecyclerView.RecyclerView.Adapters
{
	internal record NamespaceMarker;
}
