/*
 * Xbox variant of the console options. Frame rate is never locked and no resolutions are set up.
 * The EULA flag is saved right after it is set, and achievement info may be saved.
 */
using UnityEngine;

public class XboxOneOptions : AsbtractConsoleOptions
{
    public XboxOneOptions(I18nType defaultLanguage, AbstractSaveManager saveManager) : base(defaultLanguage, saveManager)
    {
    }
    
    public override bool IsLock30FPS()
    {
        return false;
    }

    protected override void InitResolution()
    {
    }

    public override bool IsEulaAccepted(string acccountId)
    {
        return eulaAccepted;
    }

    public override void FlagEulaAccepted(string acccountId, AbstractSaveManager saveManager)
    {
        eulaAccepted = true;
        SaveOptions(saveManager);
    }

    protected override bool CanSaveAchivementInfo()
    {
        return true;
    }
}
