// Namespaces the parts import but whose members they do not use: each must exist to be imported.
namespace Evritra.VantageService.Utilities.Util { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.TypedWrapper { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.CloudSettings { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.Language { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.Definitions { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.Packaging { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.CommandParams { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.RegistryInformation { internal static class NamespaceMarker { } }
namespace Evritra.VantageService.Utilities.DeviceInformation.DevicePlatform.SystemManagement { internal static class NamespaceMarker { } }
namespace GarneVel.AddinInterface { internal static class NamespaceMarker { } }
