/*
 * Holds the player settings shared by every platform. Audio levels, radar, resolution, quality and
 * window mode live in protected int fields, while subclasses supply persistence, EULA and
 * achievement storage, display tuning and resolution setup through the abstract members. Callers
 * change values with the setters and call SetNeedSave, and a later TrySaveOptions writes through
 * the subclass only when something was flagged. UpdateVolumes pushes the current levels to the
 * sound system. InitResolutionAndFPS applies the frame-rate quality level before the subclass sets
 * up resolution.
 */
using System;
using UnityEngine;

public abstract class AbstractOptions
{
    public enum HatchingOption { OFF, LOW, FULL, COUNT }

    public const string LANGUAGE_KEY = "COS_LANGUAGE";
    public const string VFX_KEY = "COS_VFX";
    public const string MUSIC_KEY = "COS_MUSIC";
    public const string VOLUME_KEY = "COS_VOLUME";
    public const string RADAR_KEY = "COS_RADAR";
    public const string RESOLUTION_HEIGHT_KEY = "COS_RESOLUTION_HEIGHT";
    public const string RESOLUTION_WIDTH_KEY = "COS_RESOLUTION_WIDTH";
    public const string QUALITY_KEY = "COS_QUALITY";
    public const string WINDOW_MODE_KEY = "COS_WINDOW_MODE";
    public I18nType i18n;
    protected int vfx, music, volume, radar, height, width, quality, windowMode;
    /// <summary>
    /// Dirty flag set by SetNeedSave and cleared by Init and TrySaveOptions; the plain setters
    /// never set it, so callers must flag changes themselves.
    /// </summary>
    bool needSave;

    protected abstract void SaveOptions(AbstractSaveManager saveManager);
    public abstract void UpdateScreen();
    public abstract int GetSaturation();
    public abstract int GetBrightness();
    public abstract int GetHatching();
    public abstract void SetSaturation(int newSaturation);
    public abstract void SetBrightness(int newBrigthness);
    public abstract void SetHatching(int newHatching);
    public abstract bool IsEulaAccepted(string acccountId);
    public abstract bool IsLock30FPS();
    public abstract void SetLock30FPS(bool newLock30FPS);
    public abstract void FlagEulaAccepted(string acccountId, AbstractSaveManager saveManager);
    protected abstract void InitResolution();
    public abstract string LoadAchivementsInfos(string acccountId);
    public abstract void SaveAchivementsInfos(string acccountId, string achivementsInfos, AbstractSaveManager saveManager);

    /// <summary>
    /// Width and height pair copied from a Unity Resolution; equality compares only these two
    /// numbers, so entries differing only in refresh rate count as equal.
    /// </summary>
    public class CosResolution : IEquatable<CosResolution>
    {

        public int height;
        public int width;

        public CosResolution(Resolution resolution)
        {
            height = resolution.height;
            width = resolution.width;
        }

        public bool Equals(CosResolution other)
        {
            return height == other.height && width == other.width;
        }

    }

    /// <summary>
    /// Returned as-is by GetAvailableResolutions; nothing in this class assigns it, so it stays
    /// null until a subclass fills it.
    /// </summary>
    protected CosResolution[] availableResolutions;


    public void Init()
    {
        needSave = false;
    }

    public void SetNeedSave()
    {
        needSave = true;
    }

    /// <summary>
    /// The flag is cleared even when nothing was saved, so one SetNeedSave leads to at most one
    /// SaveOptions call.
    /// </summary>
    public void TrySaveOptions(AbstractSaveManager saveManager)
    {
        if (needSave)
        {
            SaveOptions(saveManager);
        }
        needSave = false;
    }

    /// <summary>
    /// Each stored level is multiplied by 5 before it is sent as a global RTPC value, so a level of
    /// 20 becomes 100; the single vfx level drives the SFX, ambience, voice and UI buses together.
    /// </summary>
    public void UpdateVolumes()
    {
        SoundUtils.SetGlobalRTPCValue("SFX_Volume", vfx * 5);
        SoundUtils.SetGlobalRTPCValue("AMB_Volume", vfx * 5);
        SoundUtils.SetGlobalRTPCValue("VOICES_Volume", vfx * 5);
        SoundUtils.SetGlobalRTPCValue("UI_Volume", vfx * 5);
        SoundUtils.SetGlobalRTPCValue("MUSIC_Volume", music * 5);
        SoundUtils.SetGlobalRTPCValue("MASTER_Volume", volume * 5);
    }

    /* resolution ratio that allow an 'awed but not too blind' field of view in steam deck. */
    private const float WIDTH_RATE_MAX = 2.39f;
    private const float HEIGHT_RATE_MAX = .57f;

    /// <summary>
    /// Caps the width at height × 2.39; for 1920×800 the cap is (int)(800 × 2.39) = 1912, so 1912
    /// is returned.
    /// </summary>
    protected int GetClampedWidth()
    {
        return Mathf.Min(width, (int)(height * WIDTH_RATE_MAX));
    }

    /// <summary>
    /// Caps the height at width × 0.57; for 1280×800 the cap is (int)(1280 × 0.57) = 729, so 729 is
    /// returned.
    /// </summary>
    protected int GetClampedHeight()
    {
        return Mathf.Min(height, (int)(width * HEIGHT_RATE_MAX));
    }

    /// <summary>
    /// Screen.SetResolution is called, in full screen, only when the clamped size differs from the
    /// current one, so repeated calls with no change do nothing.
    /// </summary>
    protected void ClampFullScreenResolution()
    {
        int clampedWidth = GetClampedWidth();
        int clampedHeight = GetClampedHeight();
        if (Screen.width != clampedWidth || Screen.height != clampedHeight)
        {
            Screen.SetResolution(clampedWidth, clampedHeight, true);
        }
    }

    public CosResolution[] GetAvailableResolutions()
    {
        return availableResolutions;
    }

    public int GetVfx()
    {
        return vfx;
    }

    public int GetMusic()
    {
        return music;
    }

    public int GetVolume()
    {
        return volume;
    }

    public int GetRadar()
    {
        return radar;
    }

    public int GetHeight()
    {
        return height;
    }

    public int GetWidth()
    {
        return width;
    }
    
    public int GetQuality()
    {
        return quality;
    }

    public int GetWindowMode()
    {
        return windowMode;
    }
    
    public void SetVfx(int newVfx)
    {
        vfx = newVfx;
    }

    public void SetMusic(int newMusic)
    {
        music = newMusic;
    }

    public void SetVolume(int newVolume)
    {
        volume = newVolume;
    }

    public void SetRadar(int newRadar)
    {
        radar = newRadar;
    }

    public void SetHeight(int newHeight)
    {
        height = newHeight;
    }

    public void SetWidth(int newWidth)
    {
        width = newWidth;
    }

    public void SetQuality(int newQuality)
    {
        quality = newQuality;
    }

    public void SetWindowMode(int newWindowMode)
    {
        windowMode = newWindowMode;
    }

    public void InitResolutionAndFPS(AbstractPlateform plateform)
    {
        RefreshFPS(plateform);
        InitResolution();
    }

    /// <summary>
    /// Maps the 30 FPS lock to platform quality level 1 and no lock to level 0; changing the lock
    /// has no effect until this runs again.
    /// </summary>
    public void RefreshFPS(AbstractPlateform plateform)
    {
        if (IsLock30FPS())
        {
            plateform.SetQualityLevel(1);
        }
        else
        {
            plateform.SetQualityLevel(0);
        }
    }

    /// <summary>
    /// A blank or whitespace-only id gives the shared local key; any other id is appended, so "abc"
    /// gives COS_ACHIEVEMENTS_abc. The id must not be null, since Trim is called on it.
    /// </summary>
    protected string GetAchivementsKey(string acccountId)
    {
        if (acccountId.Trim().Equals(""))
        {
            return "COS_ACHIEVEMENTS_LOCAL";
        }
        else
        {
            return "COS_ACHIEVEMENTS_" + acccountId;
        }
    }

    /// <summary>
    /// Same scheme as GetAchivementsKey with the COS_EULA_ prefix, so acceptance is kept per
    /// account and separately for local play.
    /// </summary>
    protected string GeEulaKey(string acccountId)
    {
        if (acccountId.Trim().Equals(""))
        {
            return "COS_EULA_LOCAL";
        }
        else
        {
            return "COS_EULA_" + acccountId;
        }
    }

}
