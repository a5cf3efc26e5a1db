/*
 * Runtime performance switches for a Unity scene, kept on one singleton component: light scaling,
 * projectors, particle systems, renderers, a culling manager, post-processing effects, render
 * resolution, anti-aliasing and rendering path. Most toggles are paired: one call deactivates
 * matching objects and stores them in a field, and the next call reactivates exactly those stored
 * objects. Cycle methods step an index through a fixed table of settings. Several methods read
 * Camera.main and need a main camera to exist when they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AG.Lib.Runtime;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class AGClientPerformance : AGSingletonMonoBehaviour<AGClientPerformance>
{
	public void Init()
	{
	}

	void OnEnable()
	{
	}

	/// <summary>
	/// Returns early outside play mode, and for any scene not named exactly "Main Menu Scene" or
	/// "Game" and not starting with "TestScene" (so "TestScene_Lights" passes), before handing the
	/// scene name to ChangeSettings.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (!Application.isPlaying || !(scene.name == "Main Menu Scene"
				|| scene.name == "Game"
				|| scene.name.StartsWith("TestScene")))
				return;
		
		ChangeSettings(scene.name);
	}

	private void ChangeSettings(string sceneName) {
		
	}

	void OnDisable()
	{
		// Unsubscribes so scene loads no longer reach this component once it is disabled; in C#
		// removing a handler that was never added does nothing.
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void Update()
	{
		
	}

	private void LogAllEnabledPPEThatShouldNotWorkOnLow()
	{
		// Gathers the volumes that affect the main camera's post-process layer, leaving out
		// disabled volumes but keeping ones whose weight is zero.
		var playerLayer = Camera.main.GetComponent<PostProcessLayer>();
		var volumes = new List<PostProcessVolume>();
		PostProcessManager.instance.GetActiveVolumes(playerLayer, volumes, skipDisabled:true, skipZeroWeight:false);
	}
	
	/// <summary>
	/// Scales only point and spot lights, dividing intensity by the same ratio that multiplies
	/// range. For example, range 8 and intensity 2 with ratio 0.5 become range 4 and intensity 4. A
	/// later call with ratio 2 still finds that light through _previouslyTouchedLights even though
	/// its range is now under 5, and restores 8 and 2. A ratio of zero gives range 0 and infinite
	/// intensity.
	/// </summary>
	public void ChangeLightRangeAndIntensity(float changeRatio)
	{
		foreach (var light in AGExtensions.FindAllObjectsLikeRuntimeR<Light>())
		{
			if (light.type != LightType.Point && light.type != LightType.Spot)
				continue;
				
			if (_previouslyTouchedLights.Contains(light) || light.range > 5f)
			{
				light.range = light.range * changeRatio;
				light.intensity = light.intensity / changeRatio;

				_previouslyTouchedLights.Add(light);
			}
		}
	}

	/// <summary>
	/// Holds every DepthTextureMode value, sorted by numeric value as Enum.GetValues returns them,
	/// for CycleCameraDepth to step through.
	/// </summary>
	private static readonly DepthTextureMode[] depthTextureModes 
		= (DepthTextureMode[])(Enum.GetValues(typeof(DepthTextureMode)));
	private int cameraDepthIndex;

	/// <summary>
	/// An explicit mode is applied directly and leaves cameraDepthIndex unchanged. Without one the
	/// index moves forward before it is read, so the first cycle from index 0 applies the second
	/// mode, and the last mode wraps to the first.
	/// </summary>
	private void CycleCameraDepth(DepthTextureMode? cameraDepth = null)
	{
		if (cameraDepth != null)
		{
			Camera.main.depthTextureMode = (DepthTextureMode)cameraDepth;
			return;
		}

		cameraDepthIndex = (cameraDepthIndex + 1) % depthTextureModes.Length;
		var depthTextureMode = depthTextureModes[cameraDepthIndex];
		Camera.main.depthTextureMode = depthTextureMode;
	}

	private void CycleVSync()
	{
		// Cycles vSyncCount through 0, 1 and 2: 2 wraps back to 0.
		QualitySettings.vSyncCount = (QualitySettings.vSyncCount + 1) % 3;
	}

	private void ToggleCameraShadowProjector()
	{
		// Selects projectors named exactly "Shadow Projector" and inverts each one's enabled flag
		// separately, so projectors that start in different states stay in different states.
		var shadowVision = AGExtensions.FindAllObjectsLikeRuntime<Projector>(this).Where(p => p.name == "Shadow Projector");

		shadowVision.Count();
		foreach (var item in shadowVision)
		{
			item.enabled = !item.enabled;
		}
	}

	private List<Projector> projectorsToggled;
	/// <summary>
	/// Turns off all projectors whose GameObject is active in the hierarchy and remembers them, or
	/// turns the remembered ones back on and empties the list. forceOff always takes the turn-off
	/// branch. The filter tests the GameObject rather than the component, so projectors already
	/// turned off are captured again and stay restorable. Projectors destroyed in the meantime
	/// compare equal to null and are skipped.
	/// </summary>
	private void ToggleProjectors(bool forceOff = false)
	{
		if (forceOff || projectorsToggled == null || projectorsToggled.Count == 0)
		{
			var projectors = AGExtensions.FindAllObjectsLikeRuntime<Projector>(this).Where(l => l.gameObject.activeInHierarchy).ToList();
			projectors.ForEach(p => p.enabled = false);

			projectorsToggled = projectors;
		}
		else
		{
			foreach (var p in projectorsToggled)
			{
				if(p == null)
					continue;
				p.enabled = true;
			}
			projectorsToggled.Clear();
		}
	}

	private const int maxLights = 10;
	private Dictionary<Light, float> toggledLights = new Dictionary<Light, float>();
	private void ToggleJust10Lights()
	{
		// The restore branch reactivates the GameObject of each stored light that still exists,
		// then empties the dictionary so the next call takes the other branch.
		if (toggledLights.Count > 0)
		{
			foreach (var l in toggledLights)
			{
				if (l.Key == null)
					continue;
				l.Key.gameObject.SetActive(true);
			}
			
			toggledLights.Clear();
		}
		else
		{
			var lights = AGExtensions.FindAllObjectsLikeRuntimeR<Light>().Where(l => l.gameObject.activeInHierarchy).ToList();
			lights.Count();
		}
	}

	private bool toggleParticlesOff = true;
	private List<GameObject> particleSystemsToggled = new List<GameObject>();
	/// <summary>
	/// Alternates on toggleParticlesOff. The off pass deactivates the GameObjects of active
	/// particle systems that pass frustumCheck and stores them. The on pass reactivates the stored
	/// ones that were not destroyed. The stored list is only replaced, not cleared, on the next off
	/// pass.
	/// </summary>
	private void ToggleParticleSystem(FrustumCheck frustumCheck)
	{
		int i = 0;
		if (toggleParticlesOff)
		{
			var particleSystems = AGExtensions.FindAllObjectsLikeRuntime<ParticleSystem>(this).Where(l => l.gameObject.activeInHierarchy).Select(l => l.gameObject)
				.ToArray();
			particleSystemsToggled = ToggleObjectsOff(particleSystems, frustumCheck);
			i = particleSystemsToggled.Count;
		}
		else
		{
			foreach (var ps in particleSystemsToggled)
			{
				if (ps != null)
				{
					ps.SetActive(true);
					i++;
				}
			}
		}

		toggleParticlesOff = !toggleParticlesOff;
	}

	private bool toggleSkinnedMeshRendererOff = true;
	private List<GameObject> skinnedMeshRendererersToggled = new List<GameObject>();

	private void ToggleSkinnedMeshRenderers()
	{
		if (toggleSkinnedMeshRendererOff)
		{
			var skinnedMeshRenderers = AGExtensions.FindAllObjectsLikeRuntime<SkinnedMeshRenderer>(this)
				.Where(l => l.gameObject.activeInHierarchy).Select(l => l.gameObject)
				.ToArray();
			// Skinned meshes are deactivated only when their box lies outside the camera frustum,
			// so visible characters stay on.
			skinnedMeshRendererersToggled = ToggleObjectsOff(skinnedMeshRenderers, FrustumCheck.Outside);
		}
		else
		{
			foreach (var sm in skinnedMeshRendererersToggled)
			{
				sm?.SetActive(true);
			}
		}

		toggleSkinnedMeshRendererOff = !toggleSkinnedMeshRendererOff;
	}

	private bool _toggleMeshRenderersOff = true;
	private List<GameObject> _MeshRenderersToggled = new List<GameObject>();

	/// <summary>
	/// Follows the same alternating off/on pattern as ToggleSkinnedMeshRenderers, with the frustum
	/// rule chosen by the caller.
	/// </summary>
	private void ToggleMeshRenderers(FrustumCheck frustumCheck)
	{
		if (_toggleMeshRenderersOff)
		{
			var meshRenderers = AGExtensions.FindAllObjectsLikeRuntime<MeshRenderer>(this)
				.Where(l => l.gameObject.activeInHierarchy).Select(l => l.gameObject)
				.ToArray();
			_MeshRenderersToggled = ToggleObjectsOff(meshRenderers, frustumCheck);
		}
		else
		{
			foreach (var mr in _MeshRenderersToggled)
			{
				mr?.SetActive(true);
			}
		}

		_toggleMeshRenderersOff = !_toggleMeshRenderersOff;
	}

	private bool toggleCullingSystem = true;
	private void ToggleAllCulling()
	{
		var cullingObjectsStrings = new string[] { "Statics_Geometry", "Deco", "Bake", "Blackboxes", "PNG", "Tutorial lights and png"};
		var cullingObjects = new List<GameObject>();
		
		// FindObjectsOfType returns only active objects, so named roots that are currently
		// inactive are not matched. Names must match one of the listed strings exactly.
		var allGameObjects = GameObject.FindObjectsOfType<GameObject>();
		foreach (var go in allGameObjects)
		{
			if(cullingObjectsStrings.Contains(go.name))
				cullingObjects.Add(go);
		}

		var gos = new List<GameObject>();
		if (cullingObjects != null && cullingObjects.Count > 0)
		{
			foreach (var cullingObject in cullingObjects)
			{
				// GetComponentsInChildren also includes renderers on the root object itself. Only
				// enabled renderers on active objects are passed to the culling system.
				gos.AddRange(cullingObject.GetComponentsInChildren<Renderer>().Where(c => c.enabled && c.gameObject.activeInHierarchy).Select(r => r.gameObject));
			}
		}
		else
		{
			// When no named root exists in the scene, every enabled renderer in the scene is
			// handed to the culling system instead.
			gos.AddRange(AGExtensions.FindAllObjectsLikeRuntime<Renderer>(this).Where(c => c.enabled && c.gameObject.activeInHierarchy).Select(r => r.gameObject));
		}
		
		ToggleCullingSystem(gos);
	}
	
	/// <summary>
	/// toggleCullingSystem starts true, so the first call flips it to false and destroys the first
	/// CullingManager found, including an inactive one. The next call starts RunCulling as a
	/// coroutine on this component, so the culling stops if this component's GameObject is
	/// deactivated or destroyed.
	/// </summary>
	private void ToggleCullingSystem(IList<GameObject> gos)
	{
		toggleCullingSystem = !toggleCullingSystem;
		if (toggleCullingSystem)
		{
			var cullingSystem = AGSingletonMonoBehaviour<CullingManager>.Instance;

			StartCoroutine(cullingSystem.RunCulling(gos));
		}
		else
		{
			var cullingManagers = Resources.FindObjectsOfTypeAll<CullingManager>();
			if (cullingManagers.Length > 0)
			{
				Destroy(cullingManagers[0].gameObject);
			}
		}
	}

	private readonly string[] godRaysToToggle = new[] {"PNG", "Tutorial lights and png"};
	private readonly string[] staticsGeometryToToggle = new[] {"Statics_Geometry"};
	private readonly string[] decoObjectsToToggle = new string[] {"Deco"};
	private readonly string[] lightsToggle = new string[] {"Lights"};
	/// <summary>
	/// Maps a key built from a name array to the objects that ToggleParentObjects deactivated for
	/// that array, so each array is toggled independently.
	/// </summary>
	private readonly Dictionary<string, List<GameObject>> parentObjectsToggled = new Dictionary<string, List<GameObject>>();
	private void ToggleParentObjects(string[] toToggle)
	{
		// A null separator joins the names with nothing between them: {"PNG", "Tutorial lights and
		// png"} gives "PNGTutorial lights and png". Arrays {"A","B"} and {"AB"} would share one
		// key.
		var key = string.Join(null, toToggle);

		// A stored key means this array was turned off before, so this call restores it and
		// removes the key.
		if (parentObjectsToggled.ContainsKey(key))
		{
			foreach (var or in parentObjectsToggled[key])
			{
				or.SetActive(true);
			}

			parentObjectsToggled.Remove(key);
			return;
		}

		var toTurnOff = new List<GameObject>();
		foreach (var gameObject in Resources.FindObjectsOfTypeAll<GameObject>())
		{
			// Once a matching parent is deactivated, a matching descendant reached later in the
			// loop is no longer activeInHierarchy and is neither deactivated nor stored.
			if (toToggle.Contains(gameObject.name) && gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
				toTurnOff.Add(gameObject);
			}
		}
		
		parentObjectsToggled[key] = toTurnOff;
	}
	
	private bool toggleOff = true;
	private List<GameObject> toogledOffObjects;
	/// <summary>
	/// Deactivates the direct children of every object with a listed name, including inactive ones,
	/// by passing them through ToggleObjectsOff. toggleOff is a single flag shared by all name
	/// arrays, so a call with a different array after an off pass restores the first array's
	/// children rather than turning off new ones.
	/// </summary>
	private void ToggleChildObjectsOff(string[] toToggle, FrustumCheck frustumCheck)
	{
		if (toggleOff)
		{
			var children = new List<GameObject>();
			foreach (var gameObject in Resources.FindObjectsOfTypeAll<GameObject>())
			{
				if (toToggle.Contains(gameObject.name))
				{
					foreach (Transform child in gameObject.transform)
					{
						if (child != gameObject.transform)
						{
							children.Add(child.gameObject);
						}
					}
				}
			}

			toogledOffObjects = ToggleObjectsOff(children, frustumCheck);
		}
		else
		{
			foreach (var or in toogledOffObjects)
			{
				or.SetActive(true);
			}
		}
		
		toggleOff = !toggleOff;
	}

	/// <summary>
	/// Selects which objects ToggleObjectsOff deactivates: Any deactivates all of them, Outside
	/// only those whose box misses the main camera frustum, and Inside only those whose box
	/// intersects it.
	/// </summary>
	enum FrustumCheck
	{
		Any,
		Outside,
		Inside
	}
	
	/// <summary>
	/// Computes the main camera's frustum planes once and tests each object against an axis-aligned
	/// box centred on its transform position. The box takes the world bounds size of a Renderer on
	/// that same object, or a 1x1x1 cube if there is none. For example, an object at (0,0,10) with
	/// bounds size (2,2,2) is tested as the box from (-1,-1,9) to (1,1,11). Returns exactly the
	/// objects it deactivated, so callers can restore them later.
	/// </summary>
	private List<GameObject> ToggleObjectsOff(IList<GameObject> objects, FrustumCheck frustumCheck)
	{
		var toggledOff = new List<GameObject>();
		var frustumPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
		var countActive = 0;
		var names = new StringBuilder();
		
		foreach (var obj in objects)
		{
			var transform = obj.transform;
			var renderer = transform.GetComponent<Renderer>();
			var objPos = new Bounds(transform.position, Vector3.one);

			if (renderer)
			{
				objPos = new Bounds(transform.position, renderer.bounds.size);
			}

			var toDisable = false;
			
			switch (frustumCheck)
			{
				case FrustumCheck.Any:
					toDisable = true;
					break;
				case FrustumCheck.Outside:
					toDisable = !GeometryUtility.TestPlanesAABB(frustumPlanes, objPos);
					break;
				case FrustumCheck.Inside:
					toDisable = GeometryUtility.TestPlanesAABB(frustumPlanes, objPos);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(frustumCheck), frustumCheck, null);
			}

			if (toDisable)
			{
				transform.gameObject.SetActive(false);
				countActive += 1;
				names.Append($", {transform.name}");
				toggledOff.Add(transform.gameObject);
			}
		}

		return toggledOff;
	}

	/// <summary>
	/// Entry 0 turns every effect off, entry 1 restores the effects this component turned off, and
	/// each later entry keeps only the listed effect types on.
	/// </summary>
	private List<(bool postProcess, List<Type> postProcessesEnabled)> postProcessModes =
		new List<(bool postProcess, List<Type> postProcessesEnabled)>()
		{
			// Off
			(false, null),
			// On
			(true, null),
			(true, new List<Type>
			{
				typeof(Bloom)
			}),
			(true, new List<Type>
			{
				typeof(AmbientOcclusion)
			}),
			(true, new List<Type>
			{
				typeof(DepthOfField)
			}),
			(true, new List<Type>
			{
				typeof(MotionBlur)
			}),
			(true, new List<Type>
			{
				typeof(ColorGrading)
			}),
			(true, new List<Type>
			{
				typeof(ChromaticAberration)
			}),
			(true, new List<Type>
			{
				typeof(Vignette)
			}),
			(true, new List<Type>
			{
				typeof(ColorGrading),
				typeof(ChromaticAberration)
			}),
			(true, new List<Type>
			{
				typeof(ColorGrading),
				typeof(ChromaticAberration),
				typeof(Vignette)
			}),

		};

	private int PostProcessModeIndex = 0;
	/// <summary>
	/// The index is clamped rather than wrapped. With 11 entries, stepping forward from index 10
	/// stays at 10, and stepping back from 0 stays at 0.
	/// </summary>
	private void CyclePostProcess(bool next)
	{
		PostProcessModeIndex = next ? PostProcessModeIndex + 1 : PostProcessModeIndex - 1;
		PostProcessModeIndex = Mathf.Clamp(PostProcessModeIndex, 0, postProcessModes.Count - 1);
		
		GoToPostProcessAtIndex(PostProcessModeIndex);
	}

	/// <summary>
	/// Records effect settings that this component switched off while they were active, so a later
	/// mode can switch them back on.
	/// </summary>
	readonly HashSet<PostProcessEffectSettings> postProcessChanged = new HashSet<PostProcessEffectSettings>();
	/// <summary>
	/// Effects are matched by their exact runtime type. Example with Bloom on and Vignette off:
	/// index 2 keeps Bloom on and records nothing. Index 8 then records Bloom, turns it off and
	/// forces Vignette on. Index 1 turns Bloom back on, but Vignette stays on because it was never
	/// recorded. In the Off mode, recorded effects are restored first and the set is refilled with
	/// every effect that is active.
	/// </summary>
	private void GoToPostProcessAtIndex(int index)
	{
		var settings = postProcessModes[index];
		var (postProcess, postProcessEffects) = settings;

		if (!postProcess)
		{
			foreach (var ppe in postProcessChanged)
			{
				ppe.active = true;
			}
			postProcessChanged.Clear();
		}

		var postProcessVolumes = AGExtensions.FindAllObjectsLikeRuntime<PostProcessVolume>(this);
		foreach (var volume in postProcessVolumes)
		{
			var postProcessEffectSettings = volume.profile.settings;
			foreach (var effectSettings in postProcessEffectSettings)
			{
				if (!postProcess)
				{
					if (effectSettings.active)
					{
						postProcessChanged.Add(effectSettings);
						effectSettings.active = false;
					}

					continue;
				}

				if (postProcessEffects == null)
				{
					if (postProcessChanged.Contains(effectSettings))
					{
						effectSettings.active = true;
					}
					continue;
				}
				
				if (postProcessEffects.Contains(effectSettings.GetType()))
				{
					effectSettings.active = true;
					continue;
				}

				if (effectSettings.active)
					postProcessChanged.Add(effectSettings);
				effectSettings.active = false;
			}
		}
	}

	private int _performanceHUDIndex;
	private void CyclePerformanceHUDMode()
	{
	}

	private readonly float[] _resolutionRatios =
		new[] { 1, 0.833f, 0.75f, 0.666f, 0.1f };

	private int _resolutionRatioIndex = 2;
	/// <summary>
	/// Without an argument this reads the ratio at the current index and then advances it. Starting
	/// at index 2, calls apply 0.75, 0.666, 0.1, 1, 0.833, then 0.75 again. An explicit ratio
	/// leaves the index alone. The same ratio is passed for both width and height scale.
	/// </summary>
	public void CycleDynamicResolutionSize(float? resolutionRatio = null)
	{
		if (resolutionRatio == null)
		{
			resolutionRatio = _resolutionRatios[_resolutionRatioIndex];
			_resolutionRatioIndex =
				(_resolutionRatioIndex + 1) % _resolutionRatios.Length;
		}

		var cameraMain = Camera.main;
		cameraMain.allowDynamicResolution = true;
		var width = (float)Screen.width;
		var ratio = (float)resolutionRatio;
		var height = (float)Screen.height;
		var ratio2 = (float)resolutionRatio;
		var fullScreenMode = Screen.fullScreenMode;
		ScalableBufferManager.ResizeBuffers(ratio, ratio2);
	}

	private readonly float[] _screenRatios = new[]
	{
		1,
		0.66666f,
		0.5333333f,
		0.5f,
		0.44f,
		0.4f,
		0.066f
	};

	private int _screenRatioIndex = 3;
	/// <summary>
	/// Reads the ratio and then advances the index, as CycleDynamicResolutionSize does, so the
	/// first call applies 0.5. Sizes come from a fixed 1920x1080 base, not the current screen size,
	/// and the int cast truncates: 0.66666 gives 1279x719 and 0.066 gives 126x71. The current
	/// full-screen mode is kept.
	/// </summary>
	public void CycleScreenSize(float? screenRatio = null)
	{
		if (screenRatio == null)
		{
			screenRatio = _screenRatios[_screenRatioIndex];
			_screenRatioIndex = (_screenRatioIndex + 1) % _screenRatios.Length;
		}

		var originalWidth = 1920f;
		var originalHeight = 1080f;

		var width = (int)(originalWidth * (float)screenRatio);
		var height = (int)(originalHeight * (float)screenRatio);

		var mode = Screen.fullScreenMode;
		
		Screen.SetResolution(width, height, mode);
	}

	public static readonly PostProcessLayer.Antialiasing[] AntiAliasingModes =
		(PostProcessLayer.Antialiasing[])Enum.GetValues(typeof(PostProcessLayer.Antialiasing));

	/// <summary>
	/// The enum value is used as an array index, which works because the Antialiasing values are 0
	/// to 3 in declaration order.
	/// </summary>
	private int _antiAliasIndex = (int) PostProcessLayer.Antialiasing.TemporalAntialiasing;
	/// <summary>
	/// Advances the index before reading it, so the first call without an argument wraps from
	/// TemporalAntialiasing to None. An explicit mode is applied without moving the index. The main
	/// camera needs a PostProcessLayer component.
	/// </summary>
	public void CycleAntiAlias(PostProcessLayer.Antialiasing? antiAlias = null)
	{
		if (antiAlias == null)
		{
			_antiAliasIndex = (_antiAliasIndex + 1) % AntiAliasingModes.Length;
			antiAlias = AntiAliasingModes[_antiAliasIndex];
		}

		Camera.main.gameObject.GetComponent<PostProcessLayer>().antialiasingMode =
			(PostProcessLayer.Antialiasing) antiAlias;
	}

	private bool lastRenderingPathIsDeffered = true;
	private bool lastSizeWasOne = true;
	/// <summary>
	/// The flag flips on every call, even when an explicit path is passed, so the next call without
	/// an argument follows the flag and not the path that was actually applied. Starting from true,
	/// calls without arguments alternate Forward, DeferredShading, Forward. Inactive cameras and
	/// cameras whose name contains "UI" (case-sensitive) keep their rendering path.
	/// </summary>
	private void ChangeRenderingPath(RenderingPath? path)
	{
		var path1 = path ?? (lastRenderingPathIsDeffered ? RenderingPath.Forward : RenderingPath.DeferredShading);
		lastRenderingPathIsDeffered = !lastRenderingPathIsDeffered;

		var ignoredCameras = new List<string>();
		foreach (var cam in Resources.FindObjectsOfTypeAll<Camera>())
		{
			if (!cam.isActiveAndEnabled || cam.name.Contains("UI"))
			{
				ignoredCameras.Add(cam.name);
				continue;
			}

			var actualRenderingPath = cam.actualRenderingPath;
			cam.renderingPath = path1;
		}
	}

	/// <summary>
	/// Yields the unload operation, so the coroutine resumes only after unused assets have been
	/// unloaded. It runs only when started with StartCoroutine.
	/// </summary>
	IEnumerator ForceUnload()
	{
		yield return Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Lights in this set stay eligible for scaling in ChangeLightRangeAndIntensity after their
	/// range drops to 5 or below.
	/// </summary>
	private HashSet<Light> _previouslyTouchedLights = new HashSet<Light>();

	AGLog<AGClientPerformance> Log = new AGLog<AGClientPerformance>();
	int changeOutputResolution = 0;
}
