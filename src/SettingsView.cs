/*
 * When the settings panel is enabled, copies each value from the controller's ss into its toggle
 * or slider. Setting Slider.value raises onValueChanged when the value changes, so slider
 * listeners wired to the controller's setters apply the same values again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsView : MonoBehaviour 
{
	[SerializeField] ToggleSettingsView soundToggle;
	[SerializeField] ToggleSettingsView fogToggle;
	[SerializeField] ToggleSettingsView colorCorrectionToggle;
	[SerializeField] ToggleSettingsView reflectionsToggle;
	[SerializeField] Slider waterQualitySlider;
	[SerializeField] Slider sensitivitySlider;
	[SerializeField] Slider cameraFarSlider;
	[SerializeField] Slider graphicsQualitySlider;
	
	void OnEnable () 
	{
		soundToggle.IsOn = SettingsController.Instance.ss.Sound;
		fogToggle.IsOn = SettingsController.Instance.ss.Fog;
		colorCorrectionToggle.IsOn = SettingsController.Instance.ss.ColorCorrection;
		reflectionsToggle.IsOn = SettingsController.Instance.ss.WaterReflection;
		waterQualitySlider.value = SettingsController.Instance.ss.WaterQuality;
		sensitivitySlider.value = SettingsController.Instance.ss.Sensitivity;
		cameraFarSlider.value = SettingsController.Instance.ss.CameraFarPlane;
		graphicsQualitySlider.value = SettingsController.Instance.ss.GraphicsQuality;

	}
	
}
