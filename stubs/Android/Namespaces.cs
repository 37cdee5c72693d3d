// Stands in for Mono.Android namespaces that the app imports without using any of their members.
namespace Java.IO { internal static class NamespaceMarker { } }
namespace Android.Drm { internal static class NamespaceMarker { } }
