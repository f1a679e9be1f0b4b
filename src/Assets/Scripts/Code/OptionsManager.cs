/*
 * Holds gameplay, audio and video options and pushes them to the audio, input and screen systems.
 * InitOptions must run first: it creates the data objects, loads each saved group or fills in
 * defaults and saves them, and then applies everything through ApplySettings. Setters change the
 * data objects and mostly apply the change at once, but they do not save.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour {
	public delegate void LanguageChangedFunction();
	public OptionsSaveGameData OptionsData;
	public VideoOptionsSaveGameData VideoOptionsData;

	public LanguageChangedFunction OnLanguageChanged;

	public static OptionsManager Instance { get { return GameController.Instance.OptionsManager; } }

	public void InitOptions() {
		OptionsData = new OptionsSaveGameData();
		VideoOptionsData = new VideoOptionsSaveGameData();

		SaveGameManager sgm = SaveGameManager.Instance;
		// Each group falls back to defaults on its own, and the defaults are written back right
		// away.
		if(!sgm.LoadOptions()) {
			InitDefaultsAll();
			sgm.SaveOptions();
		}
		if(!sgm.LoadVideoOptions()) {
			InitDefaultsVideo();
			sgm.SaveVideoOptions();
		}

		// Input maps get no defaults step here; a failed load only triggers a save.
		if(!sgm.LoadInputMaps()) {
			sgm.SaveInputMaps();
		}

		// A stored threshold of exactly zero is treated as unset and becomes 0.4.
		if(OptionsData.AxisTreshold == 0) {
			OptionsData.AxisTreshold = 0.4f;
		}

		ApplySettings();
	}

	public float GetCombatSpeedMultiplicator() {
		// Indices 0 to 3 map to 1x, 1.25x, 1.5x and 2x; any other stored value falls back to 1x.
		switch(OptionsData.CombatSpeed) {
			case 0: return 1f;
			case 1: return 1.25f;
			case 2: return 1.5f;
			case 3: return 2f;
		}
		return 1;
	}

	public void DisableScreenShake(bool disable) {
		OptionsData.DisableScreenShake = disable;
	}

	public void SetAxisTreshold(float value) {
		OptionsData.AxisTreshold = value;
		InputController.Instance.UpdateAxisTreshold(value);
	}

	public ELanguage GetLanguage() {
		return (ELanguage) OptionsData.Language;
	}

	public EControllerGlyphPreference GetControllerGlyphPreference() {
		return (EControllerGlyphPreference) OptionsData.ControllerGlyphPreference;
	}

	public bool IsAsianLanguage() {
		return OptionsData.Language == (int) ELanguage.Chinese || OptionsData.Language == (int) ELanguage.Japanese;
	}

	public void SetLanguage(ELanguage language) {
		OptionsData.Language = (int) language;
		if(OnLanguageChanged != null) {
			OnLanguageChanged();
		}
	}

	public void SetControllerGlyphPreference(EControllerGlyphPreference preference) {
		OptionsData.ControllerGlyphPreference = (int) preference;
	}

	public void ChangeCombatSpeed(int direction) {
		// Wraps to the opposite end rather than taking a modulo: 3 plus 1 gives 0, 0 minus 1 gives
		// 3, and 2 plus 3 also lands on 0.
		OptionsData.CombatSpeed += direction;

		if(OptionsData.CombatSpeed > 3) {
			OptionsData.CombatSpeed = 0;
		} else if(OptionsData.CombatSpeed < 0) {
			OptionsData.CombatSpeed = 3;
		}
	}

	public void SetVolumeBGM(float value) {
		// Clamps to 0..1 and rounds to hundredths: 0.456 becomes 0.46, and 1.3 becomes 1.
		value = Mathf.RoundToInt(Mathf.Clamp01(value) * 100f) / 100f;
		OptionsData.VolumeBGM = value;
		// Both sources returned by GetAudioSource get the same volume.
		AudioController.Instance.GetAudioSource(true).volume = value;
		AudioController.Instance.GetAudioSource(false).volume = value;
	}

	public void SetVolumeSFX(float value) {
		value = Mathf.RoundToInt(Mathf.Clamp01(value) * 100f) / 100f;
		OptionsData.VolumeSFX = value;
		SFXController.Instance.SetVolume(value);
	}

	public void SetResolution(Resolution resolution) {
		SetResolution(resolution, (EScreenMode) VideoOptionsData.ScreenMode);
	}

	public void SetResolution(Resolution resolution, EScreenMode screenMode) {
		FullScreenMode mode = GetFullScreenModeForEScreenMode(screenMode);
		
		// Returns early when the screen already matches, so stored video options are rewritten
		// only on a real change.
		if(Screen.width == resolution.width && Screen.height == resolution.height && Screen.fullScreenMode == mode) {
			return;
		}
		
		VideoOptionsData.ResolutionHeight = resolution.height;
		VideoOptionsData.ResolutionWidth = resolution.width;
		VideoOptionsData.ScreenMode = (int) screenMode;

		Screen.SetResolution(resolution.width, resolution.height, mode);
		// UpdateSecondCam on the PixelCamera2D runs 0.05 seconds later rather than immediately.
		Timer.StartTimer(gameObject, 0.05f, GameController.Instance.Camera.GetComponent<PixelCamera2D>().UpdateSecondCam);
	}

	FullScreenMode GetFullScreenModeForEScreenMode(EScreenMode mode) {
		if(mode == EScreenMode.Windowed) {
			return FullScreenMode.Windowed;
		} else if(mode == EScreenMode.FullScreen) {
			return FullScreenMode.ExclusiveFullScreen;
		} else {
			// Any mode other than Windowed or FullScreen, FullBorderless included, maps to a
			// borderless full-screen window.
			return FullScreenMode.FullScreenWindow;
		}
	}

	public EScreenMode GetCurrentScreenMode() {
		if(Screen.fullScreenMode == FullScreenMode.Windowed) {
			return EScreenMode.Windowed;
		} else if(Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen) {
			return EScreenMode.FullScreen;
		} else {
			// Both MaximizedWindow and FullScreenWindow report FullBorderless.
			return EScreenMode.FullBorderless;
		}
	}

	public void ApplySettings() {
		SetVolumeSFX(OptionsData.VolumeSFX);
		SetVolumeBGM(OptionsData.VolumeBGM);
		InputController.Instance.UpdateAxisTreshold(OptionsData.AxisTreshold);
		ApplyVideoSettings();
	}

	public void ApplyVideoSettings() {
		// The saved size is applied only if it appears in Screen.resolutions, using the first
		// match; otherwise the current resolution and mode stay.
		Resolution[] possibleResolutions = Screen.resolutions;
		foreach(Resolution possibleResolution in possibleResolutions) {
			if(possibleResolution.width == VideoOptionsData.ResolutionWidth && possibleResolution.height == VideoOptionsData.ResolutionHeight) {
				SetResolution(possibleResolution, (EScreenMode) VideoOptionsData.ScreenMode);
				return;
			}
		}
	}

	public void InitDefaultsVideo() {
		Resolution resolution = CalculateHighestSupportedResolution();
		VideoOptionsData.ResolutionWidth = resolution.width;
		VideoOptionsData.ResolutionHeight = resolution.height;
		// The defaults are the largest resolution by pixel count, in exclusive full screen.
		VideoOptionsData.ScreenMode = (int) EScreenMode.FullScreen;
	}

	public void InitDefaultsAll() {
		InitDefaultsGameplay();
		InitDefaultsAudio();
		InitDefaultsVideo();
	}

	public void InitDefaultsGameplay() {
		OptionsData.CombatSpeed = 0;
		OptionsData.AxisTreshold = 0.4f;
		SetDefaultLanguage();
	}

	public void InitDefaultsAudio() {
		// Goes through the setters, so the audio sources change immediately as well as the stored
		// values.
		SetVolumeBGM(0.4f);
		SetVolumeSFX(0.75f);
	}

	public void SetDefaultLanguage() {
		SystemLanguage lang = Application.systemLanguage;
		switch(lang) {
			case SystemLanguage.French: SetLanguage(ELanguage.French); break;
			case SystemLanguage.Spanish: SetLanguage(ELanguage.Spanish); break;
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			// All three Chinese system languages map to Chinese; unlisted languages, Japanese
			// included, fall back to English, and every path fires OnLanguageChanged.
			case SystemLanguage.Chinese: SetLanguage(ELanguage.Chinese); break;
			case SystemLanguage.Russian: SetLanguage(ELanguage.Russian); break;
			case SystemLanguage.Italian: SetLanguage(ELanguage.Italian); break;
			case SystemLanguage.German: SetLanguage(ELanguage.German); break;
			default: SetLanguage(ELanguage.English); break;
		}
	}

	Resolution CalculateHighestSupportedResolution() {
		Resolution best = new Resolution();
		float leastPixelCount = 0;

		foreach(Resolution res in Screen.resolutions) {
			// leastPixelCount holds the largest width times height seen so far; on a tie the
			// earlier entry is kept.
			if(res.width * res.height > leastPixelCount) {
				best = res;
				leastPixelCount = res.width * res.height;
			}
		}
		return best;
	}
}
