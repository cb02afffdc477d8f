// Namespaces the game's files import and use nothing from: the crash-reporting SDK
// (Crittercism.Reporting) and other outside libraries (XSerializable, Fiber, CaramelNET, XXX).
// An assembly holds a namespace only through a type, hence one empty class in each.
namespace Crittercism.Reporting { static class Namespace { } }
namespace XSerializable { static class Namespace { } }
namespace Fiber { static class Namespace { } }
namespace CaramelNET { static class Namespace { } }
namespace XXX { static class Namespace { } }
