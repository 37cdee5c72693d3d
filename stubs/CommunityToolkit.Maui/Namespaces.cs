// Stands in for CommunityToolkit.Maui namespaces that the app imports without using any of their members.
namespace CommunityToolkit.Maui.ApplicationModel { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Core.Extensions { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Core.Handlers { internal static class NamespaceMarker { } }
