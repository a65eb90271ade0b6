/// <summary>
/// Console options where EULA acceptance is one flag shared by every account id, set by
/// FlagEulaAccepted and then saved through the given save manager. There is no 30 FPS lock, no
/// resolution setup and no achievement-info saving.
/// </summary>
public class PS4Options : AsbtractConsoleOptions
{
    public PS4Options(I18nType defaultLanguage, AbstractSaveManager saveManager) : base(defaultLanguage, saveManager)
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
        return this.eulaAccepted;
    }

    public override void FlagEulaAccepted(string acccountId, AbstractSaveManager saveManager)
    {
        this.eulaAccepted = true;
        this.SaveOptions(saveManager);
    }

    protected override bool CanSaveAchivementInfo()
    {
        return false;
    }
}
