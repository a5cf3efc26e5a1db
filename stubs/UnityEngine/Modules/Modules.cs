// Stand-in for UnityEngine namespaces the game names in `using` but takes nothing from.
namespace UnityEngine.AI { public class ImportOnly { } }
namespace UnityEngine.Scripting { public class ImportOnly { } }
namespace UnityEngine.PlayerLoop { public class ImportOnly { } }
namespace UnityEngine.Pool { public class ImportOnly { } }
namespace UnityEngine.Networking { public class ImportOnly { } }
namespace UnityEngine.UIElements { public class ImportOnly { } }
