// Stand-in for GameSparks SDK namespaces that the game names in `using` directives but takes no
// type from (GameSparks.Platform, GameSparks.RT, GameSparksRT). A namespace only exists in an
// assembly through a type, hence one internal marker each.
namespace GameSparks.Platform
{
	internal static class NamespaceMarker
	{
	}
}

namespace GameSparks.RT
{
	internal static class NamespaceMarker
	{
	}
}

namespace GameSparksRT
{
	internal static class NamespaceMarker
	{
	}
}
