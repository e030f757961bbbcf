// Stands in for namespaces the app only names in using directives (nothing of them is used).
namespace AndroidX.Core.Content { internal static class NamespaceAnchor { } }
namespace AndroidX.Core.Graphics { internal static class NamespaceAnchor { } }
namespace Microsoft.Maui.Controls.Compatibility.Platform.Android { internal static class NamespaceAnchor { } }
namespace Partitioning { internal static class NamespaceAnchor { } }
namespace SkiaSharp.Views.Maui.Extensions { internal static class NamespaceAnchor { } }
