// Stand-in for the SteamVR plugin (Valve.VR): no headset here; the start sets the boolean actions' states per source.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }
    public interface ISteamVR_Action_In { }
    public interface ISteamVR_Action_Out { }

    public class SteamVR
    {
        public static bool active;

        public static void Initialize()
        {
            SteamVR_Input.Initialize();
        }
    }

    public class SteamVR_Action
    {
        public string fullPath;

        public static T Create<T>(string _path) where T : SteamVR_Action, new()
        {
            return new T { fullPath = _path };
        }

        public T GetCopy<T>() where T : SteamVR_Action
        {
            return (T)this;
        }
    }

    public class SteamVR_Action_Boolean : SteamVR_Action, ISteamVR_Action_In
    {
        public Dictionary<SteamVR_Input_Sources, bool> allStates = new Dictionary<SteamVR_Input_Sources, bool>();
        public Dictionary<SteamVR_Input_Sources, int> allChangeFrames = new Dictionary<SteamVR_Input_Sources, int>();

        // Host: set between frames, for the next frame (as Input.Press).
        public void SetState(SteamVR_Input_Sources _source, bool _state)
        {
            if (GetState(_source) != _state)
            {
                allChangeFrames[_source] = Time.frameCount + 1;
            }
            allStates[_source] = _state;
        }

        // Any reads every source, as the plugin does.
        public bool GetState(SteamVR_Input_Sources _source)
        {
            return allStates.Any(s => s.Value && (s.Key == _source || _source == SteamVR_Input_Sources.Any));
        }

        public bool GetStateDown(SteamVR_Input_Sources _source)
        {
            return GetState(_source) && Changed(_source);
        }

        public bool GetStateUp(SteamVR_Input_Sources _source)
        {
            return !GetState(_source) && Changed(_source);
        }

        bool Changed(SteamVR_Input_Sources _source)
        {
            return allChangeFrames.Any(f => f.Value == Time.frameCount && (f.Key == _source || _source == SteamVR_Input_Sources.Any));
        }
    }

    /// <summary>
    /// These carry only a path here, while the plugin's Single, Vector2, Vector3, Pose, Skeleton
    /// and Vibration actions also read their values or send vibration.
    /// </summary>
    public class SteamVR_Action_Single : SteamVR_Action, ISteamVR_Action_In { }
    public class SteamVR_Action_Vector2 : SteamVR_Action, ISteamVR_Action_In { }
    public class SteamVR_Action_Vector3 : SteamVR_Action, ISteamVR_Action_In { }
    public class SteamVR_Action_Pose : SteamVR_Action, ISteamVR_Action_In { }
    public class SteamVR_Action_Skeleton : SteamVR_Action, ISteamVR_Action_In { }
    public class SteamVR_Action_Vibration : SteamVR_Action, ISteamVR_Action_Out { }

    public class SteamVR_ActionSet
    {
        public string fullPath;

        public static T Create<T>(string _path) where T : SteamVR_ActionSet, new()
        {
            return new T { fullPath = _path };
        }

        public T GetCopy<T>() where T : SteamVR_ActionSet
        {
            return (T)this;
        }
    }

    public static class SteamVR_Input
    {
        public static SteamVR_ActionSet[] actionSets;
        public static SteamVR_Action[] actions;
        public static ISteamVR_Action_In[] actionsIn;
        public static ISteamVR_Action_Out[] actionsOut;
        public static SteamVR_Action_Vibration[] actionsVibration;
        public static SteamVR_Action_Pose[] actionsPose;
        public static SteamVR_Action_Boolean[] actionsBoolean;
        public static SteamVR_Action_Single[] actionsSingle;
        public static SteamVR_Action_Vector2[] actionsVector2;
        public static SteamVR_Action_Vector3[] actionsVector3;
        public static SteamVR_Action_Skeleton[] actionsSkeleton;
        public static ISteamVR_Action_In[] actionsNonPoseNonSkeletonIn;
        public static bool initialized;

        // The plugin pre-initializes the generated actions as soon as its input class is first used.
        static SteamVR_Input()
        {
            Initialize();
        }

        // A scene's reference to an action, resolved by its path as the plugin does.
        public static T GetActionFromPath<T>(string _path) where T : SteamVR_Action
        {
            return actions.OfType<T>().FirstOrDefault(a => a.fullPath == _path);
        }

        // Runs the game's generated SteamVR_Actions.PreInitialize once, found by name as the plugin does.
        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }
            // Unlike the plugin's Initialize, this only runs the generated PreInitialize;
            // initialized turns true only through PreinitializeFinishActionSets, so until then
            // each call searches the loaded assemblies again.
            Type actionsType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Valve.VR.SteamVR_Actions")).FirstOrDefault(t => t != null);
            actionsType?.GetMethod("PreInitialize", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
        }

        /// <summary>
        /// Empty here, while the plugin's fill its lookup dictionaries of action sets and actions
        /// by path.
        /// </summary>
        public static void PreinitializeActionSetDictionaries() { }
        public static void PreinitializeActionDictionaries() { }

        public static void PreinitializeFinishActionSets()
        {
            initialized = true;
        }
    }
}
namespace Valve.VR.InteractionSystem { public static class ImportOnly { } }
