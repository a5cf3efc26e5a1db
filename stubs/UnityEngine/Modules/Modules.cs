// Stand-in for UnityEngine namespaces the game names in `using` but takes nothing from.
namespace UnityEngine.AI { public class Dummy_AI { } }
namespace UnityEngine.Scripting { public class Dummy_Scripting { } }
namespace UnityEngine.PlayerLoop { public class Dummy_PlayerLoop { } }
namespace UnityEngine.Pool { public class Dummy_Pool { } }
namespace UnityEngine.Networking { public class Dummy_Networking { } }
namespace UnityEngine.UIElements { public class Dummy_UIElements { } }
