/*
 * Chooses a graphics quality level for the device at startup and applies the matching preset to
 * Unity's rendering settings. Awake records the screen size and the starting Unity quality index,
 * picks a level from the device model and the AndroidQualitySettings tier, and passes it to
 * SetQuality. SetQuality looks up the preset object for that level and overwrites some of its
 * fields for low tiers and certain device models. It then calls ApplyQualityPreset, which sets the
 * Unity quality level, UI animation LOD, shader LOD, resolution and texture limit. Two
 * immediate-mode GUI methods let a tester switch levels or tune shader LOD and LOD bias at
 * runtime.
 */
using System;
using UnityEngine;

public class GraphicsQuality : MonoBehaviour
{
    /// <summary>
    /// Bound to the "Show GUI" toggle in both debug panels.
    /// </summary>
    public bool debugGUI;
    /// <summary>
    /// Serialized with the component, so preset values set in the inspector replace these defaults;
    /// GetPresetByQuality returns these objects by reference.
    /// </summary>
    public QualityPresets pesets = new QualityPresets();
    /// <summary>
    /// AutodetectQualityAndroid reads only iphone4AndLower, ipad2 and iphone5 from here, so edits
    /// to those three change the detected level.
    /// </summary>
    public QualityDevices devices = new QualityDevices();
    private Quality _selectedQuality = Quality.Normal;
    private QualityParameters _selectedQualityParams;
    /// <summary>
    /// -1 means not yet captured; Awake fills it with Unity's quality index before any level is
    /// applied, and SetUnityQuality falls back to it.
    /// </summary>
    private int _defaultQualityIdx = -1;
    /// <summary>
    /// Captured in Awake before SetScreenQuality can halve the resolution, so Half is always
    /// computed from the starting size.
    /// </summary>
    private int _screenWidth;
    private int _screenHeight;

    /// <summary>
    /// One full set of settings for a level; it is a class, so edits made through
    /// _selectedQualityParams change the stored preset itself.
    /// </summary>
    [Serializable]
    public class QualityParameters
    {
        // graphics quality level
        public ScreenQuality screen;

        // remove game objects with alpha on LOP
        public bool removeAlphaObjectsFromLevel = false;

        // remove game objects with "short livetime" on LOP
        public bool removeMarkedObjectsFromLevel = false;

        // use simplified colliders for AI units
        public bool simplifiedAICollision = false;
        // disable runtime analytics
        public bool disableRuntimeAnalytics = false;

        // simple explosions
        public bool simplifiedExplosions = false;

        // use low quality cutscenes
        public bool useLowQualityCutscenes = false;

        // user simple cars
        public bool useSimpleCars = false;

        // use simple gameplay environment
        public bool simplifiedGameplayEnvironment = false;

        // master texture limit
        public int masterTextureLimit = 0;

        // numbers of AI diferent appearances
        public int AIDifferentAppearances = 5;

        // Unity 3d graphics quality level
        public string baseUnityGraphicQuality = string.Empty;

        // shaders lod
        public int shadersLod = 400;

        // LOD for interactive map
        public int campaignMapLod = 400;

        // shadow map size
        public ShadowQuality shadowType = ShadowQuality.Size1024;

        // lens flare
        public LensFlareQuality lensFlareFX = LensFlareQuality.Simple;

        // post fx
        public PostProcessQuality postFX = PostProcessQuality.Simple;

        // animations lod
        public int uiAnimationsLod = 3;

        // ui meny cache
        public bool uiMenuCache = true;

        // complex water effect in FV
        public bool complexWater = true;

        // blood effect in gamplay
        public bool bloodEffect = true;

        // environment hit effect play probability
        public float envHitEffectPlayProbability = 0.5F;

        // fog effect
        public bool enableFog = true;

        // number of explosions simultaneously created simultaneously
        public int simultaneousExplosionsCount = 3;

        // whether or not the device should hava a low memory message dispatched
        public bool dispatchLowMemoryMessage = true;

        // should the on-screen level (drawables, character, etc) be cleaned out on level load
        public bool cleanOnLevelLoad = true;

        // whether or not to show ratemenow
        public bool showRateMe = true;

    }

    /// <summary>
    /// One preset per Quality value, matched to a level by GetPresetByQuality.
    /// </summary>
    [Serializable]
    public class QualityPresets
    {
        // computer
        public QualityParameters bad = new QualityParameters();
        // iphone5
        public QualityParameters normal = new QualityParameters();
        // ipod touch 5
        public QualityParameters goodWideScreen = new QualityParameters();
        // ipad3
        public QualityParameters good = new QualityParameters();
        // ipad4
        public QualityParameters veryGood = new QualityParameters();
        // ipad4 but artificially slowed down
        public QualityParameters veryGoodSlowAlpha = new QualityParameters();
    }

    [Serializable]
    public class QualityDevices
    {
        // iphone4s, ipad2
        public Quality iphone4AndLower = Quality.Bad;
        // android_A203_M300_SGX535_Tegra
        public Quality androidA203_M300_SGX535_TegraAndLower = Quality.Bad;
        // pc
        public Quality pc = Quality.Good;
        // ios unknown
        public Quality iphoneUnknown = Quality.VeryGood;
        // iPad 1
        public Quality Ipad1 = Quality.Normal;
        // ipod5
        public Quality ipod5 = Quality.GoodWideScreen;
        // ipad2
        public Quality ipad2 = Quality.Normal;
        // ipad mini, iphone4s
        public Quality ipadMiniIPhone4s = Quality.Good;
        // ipad3
        public Quality ipad3 = Quality.Good;
        // ipad4
        public Quality ipad4 = Quality.VeryGoodSlowAlpha;
        // iphone5
        public Quality iphone5 = Quality.VeryGood;
        // android_A300_M400MP_SGX540
        public Quality androidA300_M400MP_SGX540 = Quality.Good;
        // android_A320_M400MP4_SGX543MP2
        public Quality androidA320_M400MP4_SGX543MP2 = Quality.VeryGood;
    }

    /// <summary>
    /// Declared order matters: IsBetterThanCurrent compares the numeric values, and the switch GUI
    /// lists values 0 through VeryGood.
    /// </summary>
    [Serializable]
    public enum Quality
    {
        Bad = 0,
        Normal,
        GoodWideScreen,
        Good,
        VeryGood,
        VeryGoodSlowAlpha,
    }

    [Serializable]
    public enum ShadowQuality
    {
        None = 0,
        Blobs,
        Size512,
        Size1024,
        Size2048,
    }

    [Serializable]
    public enum LensFlareQuality
    {
        None = 0,
        Simple,
    }

    [Serializable]
    public enum PostProcessQuality
    {
        None = 0,
        Simple,
        Good,
        Fantastic,
    }

    [Serializable]
    public enum ScreenQuality
    {
        Full,
        Half
    }

    /// <summary>
    /// Compares enum positions, so GoodWideScreen (2) counts as better than Normal (1) but worse
    /// than Good (3); an equal level returns false.
    /// </summary>
    public bool IsBetterThanCurrent(Quality qual)
    {
       return (int)qual > (int)_selectedQuality;
    }



    public QualityParameters currentQuality
    {
        get
        {
            return _selectedQualityParams;
        }
    }

    /// <summary>
    /// Same value as selectedQuality; both read _selectedQuality.
    /// </summary>
    public Quality currentQualityLevel
    {
        get
        {
            return _selectedQuality;
        }
    }

    public Quality selectedQuality
    {
        get
        {
            return _selectedQuality;
        }
    }

    /// <summary>
    /// Picks the preset for the level, applies device overrides to it, then pushes it to Unity and
    /// logs the result. The overrides are written into the shared preset object, so they persist if
    /// the same level is chosen again later.
    /// </summary>
    public void SetQuality(Quality quality)
    {
        _selectedQuality = quality;
        _selectedQualityParams = GetPresetByQuality(_selectedQuality);

        // If the device is a low tier one, make sure we give it the lowest setting
        if (AndroidQualitySettings.Quality.Tier == 0
            || AndroidQualitySettings.Quality.Tier == 1
            || AndroidQualitySettings.Quality.Tier == 2
            || UnityEngine.SystemInfo.deviceModel.Equals("Amazon KFTT"))
        {
            // Tiers 0 to 2 and one named device model get effects, shadows and LODs forced down
            // whatever level was requested; e.g. a tier 1 device asking for VeryGood still ends
            // with shadersLod 100, blob shadows and no post FX.
            Debug.Log("DDD: Bypassed to custom Tier_2, Lowest setting.");
            _selectedQualityParams.postFX = PostProcessQuality.None;
            _selectedQualityParams.bloodEffect = false;
            _selectedQualityParams.campaignMapLod = 100;
            _selectedQualityParams.uiAnimationsLod = 0;
            _selectedQualityParams.complexWater = false;
            _selectedQualityParams.lensFlareFX = LensFlareQuality.None;
            _selectedQualityParams.shadowType = ShadowQuality.Blobs;
            _selectedQualityParams.shadersLod = 100;
        }
        // Tiers 4 and 5 keep full explosions even if the preset asked for simplified ones.
        if (AndroidQualitySettings.Quality.Tier == 4 || AndroidQualitySettings.Quality.Tier == 5)
        {
            _selectedQualityParams.simplifiedExplosions = false;
        }
        // Override the shaders LOD on samsung GT-I9500.
        if (UnityEngine.SystemInfo.deviceModel.Equals("samsung GT-I9500"))
        {
            // Only shadersLod changes for this model; it runs after the tier block, so it also
            // applies on low tiers.
            ADebug.Log("TLN: samsung GT-I9500 detected changing shadersLod from " + _selectedQualityParams.shadersLod + " to 100");
            _selectedQualityParams.shadersLod = 100;
        }
        // Must come after all overrides, since it reads the finished preset to set Unity state.
        ApplyQualityPreset(_selectedQualityParams);

        // Logs the values actually applied, after overrides.
        ADebug.Log("TLN: GraphicsQuality.SetQuality() _selectedQualityParams");
        ADebug.Log("TLN: - ~.AIDifferentAppearances = " + _selectedQualityParams.AIDifferentAppearances);
        ADebug.Log("TLN: - ~.baseUnityGraphicQuality = " + _selectedQualityParams.baseUnityGraphicQuality);
        ADebug.Log("TLN: - ~.shadersLod = " + _selectedQualityParams.shadersLod);
        ADebug.Log("TLN: - ~.campaignMapLod = " + _selectedQualityParams.campaignMapLod);
        ADebug.Log("TLN: - ~.shadowType = " + _selectedQualityParams.shadowType);
        ADebug.Log("TLN: - ~.lensFlareFX = " + _selectedQualityParams.lensFlareFX);
        ADebug.Log("TLN: - ~.postFX = " + _selectedQualityParams.postFX);
        ADebug.Log("TLN: - ~.screen = " + _selectedQualityParams.screen);
        ADebug.Log("TLN: - ~.uiAnimationsLod = " + _selectedQualityParams.uiAnimationsLod);
        ADebug.Log("TLN: - ~.uiMenuCache = " + _selectedQualityParams.uiMenuCache);
        ADebug.Log("TLN: - ~.complexWater = " + _selectedQualityParams.complexWater);
        ADebug.Log("TLN: - ~.bloodEffect = " + _selectedQualityParams.bloodEffect);
        ADebug.Log("TLN: - ~.envHitEffectPlayProbability = " + _selectedQualityParams.envHitEffectPlayProbability);
        ADebug.Log("TLN: - ~.removeAlphaObjectsFromLevel = " + _selectedQualityParams.removeAlphaObjectsFromLevel);
        ADebug.Log("TLN: - ~.simplifiedAICollision = " + _selectedQualityParams.simplifiedAICollision);
        ADebug.Log("TLN: - ~.disableRuntimeAnalytics = " + _selectedQualityParams.disableRuntimeAnalytics);
        ADebug.Log("TLN: - ~.simplifiedExplosions = " + _selectedQualityParams.simplifiedExplosions);              
        ADebug.Log("TLN: - ~.simultaneousExplosionsCount = " + _selectedQualityParams.simultaneousExplosionsCount);
    }

    /// <summary>
    /// Screen size and the Unity quality index are read before SetQuality can change resolution or
    /// quality level.
    /// </summary>
    void Awake()
    {
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;

        if (_defaultQualityIdx < 0)
        {
            // Kept as the fallback Unity level for presets whose baseUnityGraphicQuality is null,
            // empty or matches no level name.
            _defaultQualityIdx = QualitySettings.GetQualityLevel();
        }
        Quality autoSettedQuality = AutodetectQuality();
        SetQuality(autoSettedQuality);
    }

    /// <summary>
    /// Looks up the Unity quality level whose name equals qualityName exactly (case-sensitive) and
    /// switches to it; with no usable name or no match it switches to the index saved in Awake. The
    /// second argument asks Unity to apply expensive changes as well.
    /// </summary>
    private void SetUnityQuality(string qualityName)
    {
        int index = _defaultQualityIdx;

        if (!String.IsNullOrEmpty(qualityName))
        {
            var names = QualitySettings.names;
            // If names repeat, the first match wins.
            for (int i = 0; i < names.Length; ++i)
            {
                if (qualityName == names[i])
                {
                    index = i;
                    break;
                }
            }
        }

        QualitySettings.SetQualityLevel(index, true);
    }

    private QualityParameters GetPresetByQuality(Quality quality)
    {
        // This default covers any value outside the enum, e.g. (Quality)9 returns the good preset.
        QualityParameters preset = pesets.good;

        switch (quality)
        {
            case Quality.Bad:
                preset = pesets.bad;
                break;
            case Quality.Normal:
                preset = pesets.normal;
                break;
            case Quality.GoodWideScreen:
                preset = pesets.goodWideScreen;
                break;
            case Quality.Good:
                preset = pesets.good;
                break;
            case Quality.VeryGood:
                preset = pesets.veryGood;
                break;
            case Quality.VeryGoodSlowAlpha:
                preset = pesets.veryGoodSlowAlpha;
                break;
        }

        return preset;
    }

    private void ApplyQualityPreset(QualityParameters preset)
    {
        // Stored here too because the debug GUI calls this method directly without going through
        // SetQuality.
        _selectedQualityParams = preset;

        SetUnityQuality(preset.baseUnityGraphicQuality);
        // UI animation detail cap from the preset; the low-tier override in SetQuality makes it 0.
        Zenmetor.UIAnimation.UIAnimation.maximumLod = preset.uiAnimationsLod;
        Shader.globalMaximumLOD = preset.shadersLod;
        SetScreenQuality(preset.screen);
        // Comes after SetUnityQuality because a Unity quality level carries its own texture limit,
        // which would replace one set earlier.
        SetMipmapQuality(preset);
    }

    private void SetScreenQuality(ScreenQuality sq)
    {
        switch (sq)
        {
            case ScreenQuality.Half:
                // Halves the size cached in Awake, e.g. 1280x720 becomes 640x360; the false
                // argument requests non-fullscreen.
                Screen.SetResolution(_screenWidth / 2, _screenHeight / 2, false);
                break;
            // Full leaves the current resolution unchanged rather than restoring the cached size.
            case ScreenQuality.Full:
                break;
        }
    }

    private void SetMipmapQuality(QualityParameters preset)
    {
        // Zero or negative keeps whatever limit the Unity quality level set; 1 drops the top mip
        // so textures load at half size, 2 at quarter size.
        if (preset.masterTextureLimit > 0)
        {
            QualitySettings.masterTextureLimit = preset.masterTextureLimit;
        }
    }

    /// <summary>
    /// Detection takes the Android path whatever the platform.
    /// </summary>
    private Quality AutodetectQuality()
    {
        return AutodetectQualityAndroid();
    }

    private Quality AutodetectQualityAndroid()
    {
        // Any of these model codes, matched case-insensitively as substrings of the device model,
        // maps to the lowest device level (Bad by default) before tiers are checked.
        if (UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("GT-I9300") 
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("GT-I9305") 
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SHV-E210") 
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SGH-T999") 
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SGH-I747") 
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SGH-N064")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SGH-N035")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SCH-J021")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SCH-R530")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SCH-I535")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SCH-S960")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SCH-S968")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("GT-I9308")
            || UnityEngine.SystemInfo.deviceModel.ToUpper().Contains("SCH-I939"))
        {
            ADebug.Log("DDD: Samsung Galaxy S3. AndroidQualitySetting at lowest.");
            return devices.iphone4AndLower;
        }

        // With default field values, tiers 0 to 4 and any other number give ipad2 (Normal), and
        // tier 5 gives iphone5 (VeryGood).
        switch (AndroidQualitySettings.Quality.Tier)
        {
            case 0:
            case 1:
            case 2:
                ADebug.Log("DDD: AndroidQualitySetting at low.");
                return devices.ipad2;
            case 3:
            case 4:
                ADebug.Log("DDD: AndroidQualitySetting at medium.");
                return devices.ipad2;
            case 5:
                ADebug.Log("DDD: AndroidQualitySetting at high.");
                return devices.iphone5;
            default:
                ADebug.Log("DDD: AndroidQualitySetting at unknown.");
                return devices.ipad2;
        }
    }

    /// <summary>
    /// Debug panel built with GUI and GUILayout, so it has to run from OnGUI; it lists levels Bad
    /// through VeryGood and leaves out VeryGoodSlowAlpha.
    /// </summary>
    private void QualitySwitchGUI()
    {
        const float windowWidth = 300;
        const float windowHeight = 300;

        GUI.BeginGroup(new Rect(10, 100, windowWidth, windowHeight));
        {
            // Draw background
            GUI.Box(new Rect(0, 0, windowWidth, windowHeight), "Quality");

            GUILayout.BeginVertical();
            {
                GUILayout.Space(20);
                debugGUI = GUILayout.Toggle(debugGUI, "Show GUI");

                GUILayout.Space(10);

                for (int m = 0; m <= (int)Quality.VeryGood; ++m)
                {
                    bool curEnabled = (int)_selectedQuality == m;

                    GUILayout.Space(15);
                    // Any click flips the toggle, so clicking the lit level re-applies it as well.
                    bool newEnabled = GUILayout.Toggle(curEnabled, ((Quality)m).ToString());

                    if (newEnabled != curEnabled)
                    {
                        _selectedQuality = (Quality)m;
                        // Goes straight to ApplyQualityPreset, so a preset picked here gets none
                        // of SetQuality's tier and device overrides unless SetQuality already
                        // wrote them into that preset.
                        ApplyQualityPreset(GetPresetByQuality(_selectedQuality));
                    }
                }
            }
            GUILayout.EndVertical();
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Second debug panel, placed 10 pixels from the right edge, that changes shader LOD and LOD
    /// bias directly in Unity without touching the selected preset.
    /// </summary>
    private void QualityTuneGUI()
    {
        const float windowWidth = 300;
        const float windowHeight = 300;

        GUI.BeginGroup(new Rect(Screen.width - windowWidth - 10, 60, windowWidth, windowHeight));
        {
            // Draw background
            GUI.Box(new Rect(0, 0, windowWidth, windowHeight), "Quality");

            GUILayout.BeginVertical();
            {
                GUILayout.Space(20);
                debugGUI = GUILayout.Toggle(debugGUI, "Show GUI");

                GUILayout.Space(10);

                GUILayout.Label("Shaders LOD");
                GUILayout.BeginHorizontal();
                {
                    int[] values = new int[]{ 150, 200, 300, 400, 500, 600 };
                    for (int i = 0; i < values.Length; ++i)
                    {
                        // Each toggle covers the range from the previous value (exclusive) to its
                        // own (inclusive): a global LOD of 250 lights the 300 toggle, and a LOD
                        // above 600 lights none.
                        int rValue = (i > 0 ? values[i - 1] : 0);

                        // a toggle is on when the current LOD falls into its range
                        bool curEnabled = (Shader.globalMaximumLOD > rValue && Shader.globalMaximumLOD <= values[i]);
                        bool newEnabled = false;

                        newEnabled = GUILayout.Toggle(curEnabled, values[i].ToString());
                        
                        GUILayout.Space(5);

                        // Only switching a toggle on acts, setting the LOD to that toggle's upper
                        // bound; switching the lit one off changes nothing.
                        if (newEnabled && curEnabled != newEnabled)
                        {
                            Shader.globalMaximumLOD = values[i];
                        }
                    }
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(10);

                GUILayout.Label("LOD Offset");
                GUILayout.BeginHorizontal();
                {
                    // Bias is edited on a 0.3 to 2.0 slider, and the label shows it with at most
                    // one decimal.
                    QualitySettings.lodBias = GUILayout.HorizontalSlider(QualitySettings.lodBias, 0.3f, 2.0f);
                    GUILayout.Label(QualitySettings.lodBias.ToString("0.#"), GUILayout.Width(20));
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(10);

                GUILayout.Label("Other");
                GUILayout.BeginHorizontal();
                {

                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
        }
        GUI.EndGroup();
    }

    private class AndroidVideoInfo
    {
        /// <summary>
        /// Starts as Unknown (0) until assigned.
        /// </summary>
        public Vendor vendor;
        public int number;
        public int mp;

        public enum Vendor
        {
            Unknown = 0,
            Tegra,
            Adreno,
            SGX,
            Mali
        }
    }
	
}
