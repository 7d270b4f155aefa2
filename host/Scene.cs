// The start-up objects of the app's scene, built in code as Unity would load them: each object's serialized fields are
// set before it wakes up.
using System;
using System.Reflection;
using UnityEngine;

public static class StartupScene
{
	// USE_LOCAL_CONFIG=NO makes the app ask the server for its configuration (the scene's useLocalConfig field).
	static bool UseLocalConfig { get { return !string.Equals(Environment.GetEnvironmentVariable("USE_LOCAL_CONFIG"), "NO", StringComparison.OrdinalIgnoreCase); } }

	public static void Load()
	{
		GameObject background = Inactive("BackgroundCamera");
		Camera backgroundCamera = background.AddComponent<Camera>();
		backgroundCamera.depth = -1;
		backgroundCamera.cullingMask = 0;

		GameObject arCamera = Inactive("BasicARCamera");
		arCamera.AddComponent<ComponentFactoryStarterBehaviour>();
		QCARBehaviour qcar = arCamera.AddComponent<QCARBehaviour>();
		GameObject objects = Inactive("Camera");
		objects.tag = "MainCamera";
		objects.transform.parent = arCamera.transform;
		Camera objectCamera = objects.AddComponent<Camera>();
		objectCamera.cullingMask = ~((1 << LayerMask.NameToLayer("GUI")) | (1 << LayerMask.NameToLayer("Background")));
		// Tells the app when the SDK is up (ARManager.BeginVuforiaInitialization) and keeps the background camera's
		// projection on the AR camera's.
		RenderCamera renderCamera = arCamera.AddComponent<RenderCamera>();
		renderCamera.fromCam = objectCamera;
		renderCamera.toCam = backgroundCamera;

		GameObject gui = Inactive("GUI Camera");
		gui.layer = LayerMask.NameToLayer("GUI");
		Camera guiCamera = gui.AddComponent<Camera>();
		guiCamera.orthographic = true;
		guiCamera.orthographicSize = 1f;
		guiCamera.depth = 1;
		guiCamera.cullingMask = 1 << LayerMask.NameToLayer("GUI");
		gui.AddComponent<UICamera>();
		// The UI root's input lock over its cameras and the Android back key.
		gui.AddComponent<InputController>();
		gui.AddComponent("AndroidBackButtonHandler");

		GameObject light = Inactive("Directional light");
		Light defaultLight = light.AddComponent<Light>();

		GameObject watchers = Inactive("Orientation Watchers");
		watchers.AddComponent<Utilities.DeviceOrientationWatcher>();
		watchers.AddComponent<Utilities.ScreenOrientationWatcher>();

		GameObject manager = Inactive("PluginsManager");
		ApplicationManager applicationManager = manager.AddComponent<ApplicationManager>();
		Set(applicationManager, "arCamera", qcar);
		Set(applicationManager, "backgroundCamera", backgroundCamera);
		Set(applicationManager, "objectCamera", objectCamera);
		Set(applicationManager, "guiCamera", guiCamera);
		Set(applicationManager, "defaultLight", defaultLight);
		Set(applicationManager, "preloadUI", new string[0]);
		Set(applicationManager, "useLocalConfig", UseLocalConfig);

		foreach (GameObject go in new[] { background, objects, arCamera, gui, light, watchers, manager }) go.SetActive(true);
	}

	// An object whose components wait, as in a scene being loaded, until it is activated.
	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
