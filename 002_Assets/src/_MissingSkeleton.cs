// TEMPORARY skeleton of the game's missing classes: to be split into proper files beside their callers.
using UnityEngine;

public class OverworldNode : MonoBehaviour { }
public class GameOption : MonoBehaviour { }
public class RaycastMouse : MonoBehaviour { }
public class RenderObject : MonoBehaviour { }
public class Spirit : MonoBehaviour { }
public class WorldWater : MonoBehaviour { }
public class WorldTrap : MonoBehaviour { }
public class WorldWordBacking : MonoBehaviour { }
public class ElectricEffect : MonoBehaviour { }
public class PhysicsObject : MonoBehaviour { }
public class IKControl : MonoBehaviour { }
public class RagdollHelper : MonoBehaviour { }
public class PlayerHand : MonoBehaviour { }
public class PortraitHead : MonoBehaviour { }
public class ImageAnimation : MonoBehaviour { }
public class SpellNounObject : MonoBehaviour { }
public class EditorClicakble : MonoBehaviour { }
public class EditorCommitButton : MonoBehaviour { }
public class TwitchIRC : MonoBehaviour { }
public class Chatter { }
public class AGLog<T> { }
public class AGSingletonMonoBehaviour<T> : MonoBehaviour { }
namespace AG { public class Dummy_AG { } }
namespace AG.World { public class Dummy_AGWorld { } }
namespace AG.Audio { public class Dummy_AGAudio { } }
namespace AG.Lib.Runtime { public class Dummy_AGLib { } }
namespace AG.AI { public class Dummy_AGAI { } }
namespace AG.AI.Behaviours { public class Dummy_AGAIB { } }
namespace AG.Conversations { public class Dummy_AGC { } }
namespace AG.DataPersistence { public class Dummy_AGDP { } }
namespace Ambrosia { public class Dummy_Ambrosia { } }
