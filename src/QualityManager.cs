using System;
using UnityEngine;

/// <summary>
/// The graphics quality the player picked in Settings, kept in PlayerPrefs. Each preset sets the
/// game and particle quality; battery save mode lowers the frame rate.
/// </summary>
public static class QualityManager
{
	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	/// <summary>
	/// Settings name their quality items after these names.
	/// </summary>
	public enum QualityPreset
	{
		Low,
		Medium,
		High
	}

	public class QualityLevelSettings
	{
		public QualityLevel gameQuality;
		public QualityLevel particleQuality;

		public QualityLevelSettings(QualityLevel gameQuality, QualityLevel particleQuality)
		{
			this.gameQuality = gameQuality;
			this.particleQuality = particleQuality;
		}
	}

	private const string qualityPresetKey = "QualityPreset";
	private const string batterySaveModeKey = "BatterySaveMode";

	private const int normalFrameRate = 60;
	private const int batterySaveFrameRate = 30;

	private static QualityPreset _selectedQualityPreset = QualityPreset.Medium;
	private static QualityLevelSettings _qualitySettings = GetPresetSettings(QualityPreset.Medium);

	public static QualityPreset selectedQualityPreset
	{
		get { return _selectedQualityPreset; }
	}

	public static QualityLevelSettings qualitySettings
	{
		get { return _qualitySettings; }
	}

	/// <summary>
	/// Applies the stored preset (Medium when none or an unknown one is stored) and battery mode.
	/// </summary>
	public static void Init()
	{
		QualityPreset preset;
		if (!Enum.TryParse(PlayerPrefs.GetString(qualityPresetKey), out preset) || !Enum.IsDefined(typeof(QualityPreset), preset))
		{
			preset = QualityPreset.Medium;
		}
		_selectedQualityPreset = preset;
		_qualitySettings = GetPresetSettings(preset);
		SetBatterySaveMode(PlayerPrefs.GetInt(batterySaveModeKey) == 1, false);
	}

	/// <summary>
	/// presetName is a QualityPreset name; other names are ignored. The change is stored and
	/// announced through EventManager.QualitySettingsChanged.
	/// </summary>
	public static void SetQuality(string presetName)
	{
		QualityPreset preset;
		if (!Enum.TryParse(presetName, out preset) || !Enum.IsDefined(typeof(QualityPreset), preset))
		{
			return;
		}
		PlayerPrefs.SetString(qualityPresetKey, preset.ToString());
		if (preset == _selectedQualityPreset)
		{
			return;
		}
		_selectedQualityPreset = preset;
		_qualitySettings = GetPresetSettings(preset);
		EventManager.QualitySettingsChanged(_qualitySettings);
	}

	public static void SetBatterySaveMode(bool enabled, bool save = true)
	{
		Application.targetFrameRate = enabled ? batterySaveFrameRate : normalFrameRate;
		if (save)
		{
			PlayerPrefs.SetInt(batterySaveModeKey, enabled ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	private static QualityLevelSettings GetPresetSettings(QualityPreset preset)
	{
		switch (preset)
		{
			case QualityPreset.Low:
				return new QualityLevelSettings(QualityLevel.Low, QualityLevel.Low);
			case QualityPreset.High:
				return new QualityLevelSettings(QualityLevel.High, QualityLevel.High);
			default:
				return new QualityLevelSettings(QualityLevel.Medium, QualityLevel.Medium);
		}
	}
}
