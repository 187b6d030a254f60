/*
 * Keeps the player's settings in ss and applies each one to the engine: fog, quality level with
 * shader LOD, color correction, sound, water reflections, sensitivity, and the far plane of the
 * first-person camera together with the sky sphere scale. UI toggles and sliders call overloads
 * that unwrap their value and forward to the typed setter. Every setter writes into ss before
 * applying, so Save persists whatever was last applied. Cameras are fetched lazily from
 * CameraSetup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PG.Patterns;
using UnityStandardAssets.ImageEffects;

public class SettingsController : MonoBehaviour {

	private static SettingsController instance;

	[SerializeField] GameObject settingsCanvas;

	private Camera _TPCamera;
	private Camera _FPCamera;
	private Camera _NPCamera;

	public Behaviour[] EnableHight;

	[SerializeField] Transform skySphere;
	
	public static bool fogState;
	[SerializeField] Color underWaterColor;

	
	

	public EventHandler ExitSettingsDialog;
	
	public static bool ForceLow = false;

	/// <summary>
	/// DefSet rebuilds the same default values, so changing one of them means changing both.
	/// </summary>
	public SettingsSerializable ss = new SettingsSerializable(true, false, false, false, 2, 7, 1500f,2);

	private Camera nearplaneCamera;

	private ColorCorrectionCurves cc;
	/// <summary>
	/// Falls back to FindObjectOfType when read before Awake has assigned the instance, and returns
	/// null if none is in the scene.
	/// </summary>
	public static SettingsController Instance {
		get {
			if (instance) return instance;
			instance = FindObjectOfType<SettingsController>();
			return instance;
		}
	}

	public Camera TPCamera
	{
		get { return _TPCamera ?? (_TPCamera = Singleton<CameraSetup>.Instance.TPCamera); }
	}

	public Camera FPCamera
	{
		// Unlike the other getters, this assigns through the setter, so the first fetch also
		// applies ss.CameraFarPlane to the camera.
		get { return _FPCamera ?? (FPCamera = Singleton<CameraSetup>.Instance.FPCamera); }
		set
		{
			_FPCamera = value;
			_FPCamera.farClipPlane = ss.CameraFarPlane;
		}
	}

	public Camera NPCamera
	{
		get { return _NPCamera ?? (_NPCamera = Singleton<CameraSetup>.Instance.NPCamera); }
	}

	public bool isFirstPersonMode = true;

	/// <summary>
	/// With ForceLow set, nothing is loaded or saved: quality level 4 and shader LOD 100 are used.
	/// When SaveLoadSetting.Load returns true, Awake applies nothing itself. Otherwise the defaults
	/// in ss are applied and written.
	/// </summary>
	private void Awake () {
		instance = this;
		
		if (ForceLow) {
			QualitySettings.SetQualityLevel(4);
			Shader.globalMaximumLOD = 100;
			return;
		}

		if (SaveLoadSetting.Load()) {
			return;
		}
		
		SetupSettings(ss);
		SaveLoadSetting.Save(ss);
	}

	void OnEnable () {
		if (InterfaceController.Instance)
			InterfaceController.Instance.onSetActiveInterfacePanel += ActivateCamera;
	}

	void OnDisable ()
	{
		if (InterfaceController.Instance)
			InterfaceController.Instance.onSetActiveInterfacePanel -= ActivateCamera;
	}

	/// <summary>
	/// Turns the near and first-person cameras off while the inventory tab is the active panel, and
	/// back on for any other panel.
	/// </summary>
	void ActivateCamera(GameObject go)
	{
		SetCamerasEnable(go != InterfaceController.Instance.InventroyTab);
	}
	
	public void DefSet () {
		ss = new SettingsSerializable(true, false, false, false, 2, 7, 1500f, 2);
		SetupSettings(ss);
		SaveLoadSetting.Save(ss);
	}

	public void Save() {

		SaveLoadSetting.Save(ss);
	}

	/// <summary>
	/// Goes through Instance, so the values land on the found controller. Its ss is replaced only
	/// after each setter has written into the old one.
	/// </summary>
	public void SetupSettings(SettingsSerializable settings) {
		Instance.SetSound(settings.Sound);
		Instance.SetFog(settings.Fog);
		Instance.SetColorCorection(settings.ColorCorrection);
		Instance.SetWaterReflections(settings.WaterReflection);
		Instance.SetSensitivity(settings.Sensitivity);
		Instance.SetCameraFar(settings.CameraFarPlane);
		Instance.SetSettings(settings.GraphicsQuality);
		Instance.ss = settings;
	}

	public void SetFog() {
		SetFog(fogState, GameWater.IsUnderWater);
	}
	
	public void SetFog(Toggle togle) {
		SetFog(togle.isOn, GameWater.IsUnderWater);
	}

	public void SetFog(bool state) {
		SetFog(state, GameWater.IsUnderWater);
	}

	public void SetFog(bool state, bool isUnderWater)
	{
		ss.Fog = state;
		RenderSettings.fog = state;;
	}
	
	public void SetCamerasEnable(bool state)
	{
		if (NPCamera != null) NPCamera.enabled = state;
		// Uses the backing field, so a first-person camera not yet fetched through FPCamera is
		// left as it is.
		if (_FPCamera != null)  _FPCamera.enabled = state;
	}

	/// <summary>
	/// It's need for cop to correct catch droop after rewind time.
	/// Near cameras should be on for correct drop.
	/// </summary>
	public void SetActiveNearCameras(bool state) {
		if (NPCamera)
			NPCamera.enabled = state;
		if (_FPCamera)
			_FPCamera.enabled = state;
	}

	public Camera GetNPCamera() {
		// Caches the first-person camera on the first call that finds it set; until then it keeps
		// returning null.
		return nearplaneCamera ?? (nearplaneCamera = _FPCamera);
	}


	public void SetSound(bool enable) {
		ss.Sound = enable;
		GameEvents.EventManager.Instance.SetSoundEnabled(enable);
	}
	
	public void SetSound(Toggle toggle) {
		SetSound(toggle.isOn);
		
		DevToDev.CustomEventParams customEventParams = new DevToDev.CustomEventParams();
		customEventParams.AddParam("state", !toggle.isOn? "off":"on");
		DevToDev.Analytics.CustomEvent("Sound settings change", customEventParams );
	}

	/// <summary>
	/// Registering the component applies the stored ColorCorrection flag at once, even if settings
	/// were loaded before it existed.
	/// </summary>
	public ColorCorrectionCurves CC {
		set {
			cc = value;
			cc.enabled = ss.ColorCorrection;
		}
	}

	public void SetColorCorection(bool enable) {
		ss.ColorCorrection = enable;
		if (cc != null)
			cc.enabled = enable;
	}

	
	public void SetColorCorection(Toggle toggle) {
		SetColorCorection(toggle.isOn);
	}

	public void SetWaterReflections(bool enable) {
		ss.WaterReflection = enable;
		GameEvents.EventManager.Instance.SetWaterReflection(enable);
	}

	public void SetWaterReflection(Toggle toggle) {
		SetWaterReflections(toggle.isOn);
	}

	public void SetSensitivity(int value) {
		ss.Sensitivity = value;
		UserControl.Instance.ChangeSensetivity(value);
	}

	public void SetSensitivity(Slider slider) {
		SetSensitivity((int)slider.value);
	}
	
	public void ChangeGraphic(Slider slider) {
		SetSettings((int)slider.value);
	}

	public void SetSettings(int value) {
		ss.GraphicsQuality = value;
		
		// Quality 2 gives a shader LOD of 300, and quality 0 gives 100.
		Shader.globalMaximumLOD = 100 + value * 100;
		QualitySettings.SetQualityLevel(value);
	}

	public void SetCameraFar(Slider slider) {
		SetCameraFar(slider.value);
	}

	public void SetCameraFar(float value) {
		ss.CameraFarPlane = value;

		if (_FPCamera != null)
			_FPCamera.farClipPlane = value;

		if (skySphere) {
			// The default 1500 scales the sky sphere to 1497 on each axis.
			skySphere.localScale = Vector3.one * (value - 3);
		}
	}

	public void OpenDialog() {
		InterfaceController.Instance.SetActivePanel(settingsCanvas);
		SunController.SetTimeScale(1f, 0);
	}
}
