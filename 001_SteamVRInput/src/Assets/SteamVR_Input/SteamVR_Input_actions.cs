/*
 * Registers a fixed group of SteamVR input actions, thirteen boolean inputs and one vibration
 * output under the "/actions/default" set, and exposes them through static properties and an
 * action-set object. PreInitialize drives the setup in this order: it creates the set object and
 * lets SteamVR_Input build set dictionaries. It then creates each action from its path into a
 * private static field, fills SteamVR_Input's typed arrays, has SteamVR_Input build action
 * dictionaries, and finishes the sets. Every public getter reads its private field through
 * GetCopy, so the fields must be assigned before any getter or the array step runs, and the order
 * in PreInitialize keeps that.
 */
namespace Valve.VR
{
	/// <summary>
	/// Groups the default set's actions as instance properties; each one forwards to the matching
	/// static getter on SteamVR_Actions, so it works only after PreInitialize has assigned the
	/// backing fields. The properties are virtual, so a subclass can return other actions.
	/// </summary>
	public class SteamVR_Input_ActionSet_default : SteamVR_ActionSet
	{
	
		/// <summary>
		/// Reads the static getter on every access instead of caching it, so this object holds no
		/// state of its own for the action.
		/// </summary>
		public virtual SteamVR_Action_Boolean triggerLeft
		{
			get
			{
				return SteamVR_Actions.default_triggerLeft;
			}
		}
		
		public virtual SteamVR_Action_Boolean triggerRight
		{
			get
			{
				return SteamVR_Actions.default_triggerRight;
			}
		}
		
		public virtual SteamVR_Action_Boolean north
		{
			get
			{
				return SteamVR_Actions.default_north;
			}
		}
		
		public virtual SteamVR_Action_Boolean south
		{
			get
			{
				return SteamVR_Actions.default_south;
			}
		}
		
		public virtual SteamVR_Action_Boolean east
		{
			get
			{
				return SteamVR_Actions.default_east;
			}
		}
		
		public virtual SteamVR_Action_Boolean west
		{
			get
			{
				return SteamVR_Actions.default_west;
			}
		}
		
		public virtual SteamVR_Action_Boolean escape
		{
			get
			{
				return SteamVR_Actions.default_escape;
			}
		}
		
		public virtual SteamVR_Action_Boolean A
		{
			get
			{
				return SteamVR_Actions.default_A;
			}
		}
		
		public virtual SteamVR_Action_Boolean B
		{
			get
			{
				return SteamVR_Actions.default_B;
			}
		}
		
		public virtual SteamVR_Action_Boolean X
		{
			get
			{
				return SteamVR_Actions.default_X;
			}
		}
		
		public virtual SteamVR_Action_Boolean Y
		{
			get
			{
				return SteamVR_Actions.default_Y;
			}
		}
		
		public virtual SteamVR_Action_Boolean skills
		{
			get
			{
				return SteamVR_Actions.default_skills;
			}
		}
		
		public virtual SteamVR_Action_Boolean start
		{
			get
			{
				return SteamVR_Actions.default_start;
			}
		}
		
		/// <summary>
		/// The only output-side member of the set: a SteamVR_Action_Vibration created from the
		/// ".../out/Haptic" path, unlike the boolean inputs above.
		/// </summary>
		public virtual SteamVR_Action_Vibration Haptic
		{
			get
			{
				return SteamVR_Actions.default_Haptic;
			}
		}
		
	}

    /// <summary>
    /// Holds one private static field per action plus one for the action set; the fields start null
    /// and are assigned only inside the pre-initialization steps below.
    /// </summary>
    public class SteamVR_Actions
    {
        /// <summary>
        /// Backing field for the getter on the next line; every action follows this pair pattern,
        /// with the public getter calling GetCopy on the field rather than returning the field
        /// directly.
        /// </summary>
        private static SteamVR_Action_Boolean p_default_triggerLeft;
        public static SteamVR_Action_Boolean default_triggerLeft { get { return p_default_triggerLeft.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_triggerRight;
        public static SteamVR_Action_Boolean default_triggerRight { get { return p_default_triggerRight.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_north;
        public static SteamVR_Action_Boolean default_north { get { return p_default_north.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_south;
        public static SteamVR_Action_Boolean default_south { get { return p_default_south.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_east;
        public static SteamVR_Action_Boolean default_east { get { return p_default_east.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_west;
        public static SteamVR_Action_Boolean default_west { get { return p_default_west.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_escape;
        public static SteamVR_Action_Boolean default_escape { get { return p_default_escape.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_A;
        public static SteamVR_Action_Boolean default_A { get { return p_default_A.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_B;
        public static SteamVR_Action_Boolean default_B { get { return p_default_B.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_X;
        public static SteamVR_Action_Boolean default_X { get { return p_default_X.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_Y;
        public static SteamVR_Action_Boolean default_Y { get { return p_default_Y.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_skills;
        public static SteamVR_Action_Boolean default_skills { get { return p_default_skills.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Boolean p_default_start;
        public static SteamVR_Action_Boolean default_start { get { return p_default_start.GetCopy<SteamVR_Action_Boolean>(); } }
        private static SteamVR_Action_Vibration p_default_Haptic;
        public static SteamVR_Action_Vibration default_Haptic { get { return p_default_Haptic.GetCopy<SteamVR_Action_Vibration>(); } }
        /// <summary>
        /// Fills SteamVR_Input's arrays by type, reading each entry through a public getter, so
        /// PreInitActions must run first. Of the 14 actions, the 13 booleans go into actionsIn,
        /// actionsBoolean and actionsNonPoseNonSkeletonIn, and Haptic goes into actionsOut and
        /// actionsVibration.
        /// </summary>
        private static void InitializeActionArrays()
        {
            // All 14 actions, inputs first in declaration order and Haptic last; adding an action
            // means adding it here and to every array that matches its type.
            SteamVR_Input.actions = new SteamVR_Action[] {default_triggerLeft, default_triggerRight, default_north, default_south, default_east, default_west, default_escape, default_A, default_B, default_X, default_Y, default_skills, default_start, default_Haptic};
            SteamVR_Input.actionsIn = new ISteamVR_Action_In[] {default_triggerLeft, default_triggerRight, default_north, default_south, default_east, default_west, default_escape, default_A, default_B, default_X, default_Y, default_skills, default_start};
            SteamVR_Input.actionsOut = new ISteamVR_Action_Out[] {default_Haptic};
            SteamVR_Input.actionsVibration = new SteamVR_Action_Vibration[] {default_Haptic};
            // No pose, single, vector2, vector3 or skeleton actions are defined, so these arrays
            // are set to zero length rather than left null.
            SteamVR_Input.actionsPose = new SteamVR_Action_Pose[] {};
            SteamVR_Input.actionsBoolean = new SteamVR_Action_Boolean[] {default_triggerLeft, default_triggerRight, default_north, default_south, default_east, default_west, default_escape, default_A, default_B, default_X, default_Y, default_skills, default_start};
            SteamVR_Input.actionsSingle = new SteamVR_Action_Single[] {};
            SteamVR_Input.actionsVector2 = new SteamVR_Action_Vector2[] {};
            SteamVR_Input.actionsVector3 = new SteamVR_Action_Vector3[] {};
            SteamVR_Input.actionsSkeleton = new SteamVR_Action_Skeleton[] {};
            // With no pose or skeleton inputs defined, this list matches actionsIn entry for
            // entry.
            SteamVR_Input.actionsNonPoseNonSkeletonIn = new ISteamVR_Action_In[] {default_triggerLeft, default_triggerRight, default_north, default_south, default_east, default_west, default_escape, default_A, default_B, default_X, default_Y, default_skills, default_start};
        }
        /// <summary>
        /// Each path joins the set path, a direction segment and the action name; the 13 inputs use
        /// "in" with SteamVR_Action_Boolean, and Haptic uses "out" with SteamVR_Action_Vibration.
        /// </summary>
        private static void PreInitActions()
        {
            p_default_triggerLeft = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/triggerLeft");
            p_default_triggerRight = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/triggerRight");
            p_default_north = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/north");
            p_default_south = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/south");
            p_default_east = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/east");
            p_default_west = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/west");
            p_default_escape = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/escape");
            p_default_A = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/A");
            p_default_B = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/B");
            p_default_X = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/X");
            p_default_Y = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/Y");
            p_default_skills = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/skills");
            p_default_start = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/start");
            p_default_Haptic = SteamVR_Action.Create<SteamVR_Action_Vibration>("/actions/default/out/Haptic");
        }
        /// <summary>
        /// Backing field for the action-set object, read through GetCopy by _default in the same
        /// way as the action fields.
        /// </summary>
        private static SteamVR_Input_ActionSet_default p__default;
        public static SteamVR_Input_ActionSet_default _default { get { return p__default.GetCopy<SteamVR_Input_ActionSet_default>(); } }
        /// <summary>
        /// Creates the set object and then reads it back through _default to build
        /// SteamVR_Input.actionSets with a single entry; swapping the two lines would read the
        /// field before it is assigned.
        /// </summary>
        private static void StartPreInitActionSets()
        {
            p__default = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_default>("/actions/default");
            SteamVR_Input.actionSets = new SteamVR_ActionSet[] {_default};
        }
        /// <summary>
        /// Set creation comes before PreinitializeActionSetDictionaries. Action creation and array
        /// filling come before PreinitializeActionDictionaries, because the getters used to fill
        /// the arrays read fields that PreInitActions assigns. PreinitializeFinishActionSets runs
        /// last, after both kinds of dictionaries are built.
        /// </summary>
        public static void PreInitialize()
        {
            StartPreInitActionSets();
            SteamVR_Input.PreinitializeActionSetDictionaries();
            PreInitActions();
            InitializeActionArrays();
            SteamVR_Input.PreinitializeActionDictionaries();
            SteamVR_Input.PreinitializeFinishActionSets();
        }
    }

}
