using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Une sauvegarde de session
/// </summary>
public class SessionSave
{
    /// <summary>
    /// L'extension des fichiers de sauvegarde
    /// </summary>
    private const string SAVE_EXTENSION = ".cos";
    /// <summary>
    /// Le gestionnaire de sauvegarde
    /// </summary>
    private AbstractSaveManager saveManager;
    /// <summary>
    /// Le nom du fichier de sauvegarde
    /// </summary>
    private string fileName;
    /// <summary>
    /// La sauvegarde du jeu : posée en mémoire
    /// </summary>
    private string save;
    /// <summary>
    /// La date de dernière sauvegarde ou de dernier chargement
    /// </summary>
    private long saveDate;
    /// <summary>
    /// le n° de version du fichier de sauvegarde
    /// </summary>
    private int saveVersion;
    /// <summary>
    /// Est ce que le fichier de sauvegarde est valide
    /// </summary>
    private bool isValidSave;
    /// <summary>
    /// Is this save empty
    /// </summary>
    private bool isEmptySave;
    /// <summary>
    /// Is the save on disc has the save correct format and correct hash
    /// </summary>
    private bool isValidSaveOnDisc;
    /// <summary>
    /// Is the save create for demo
    /// </summary>
    private bool isDemoSave;
    /// <summary>
    /// Is the save full corrupted : we don't find save / hash validation
    /// </summary>
    private bool isFullCorrupted;

    /// <summary>
    /// Construit une nouvelle sauvegarde
    /// </summary>
    /// <param name="newSaveManager">Le gestionnaire de sauvegarde</param>
    /// <param name="newFileName">Le nom du fichier de sauvegarde</param>
    /// <param name="currentSaveVersion">La version courante du fichier de sauvegarde</param>
    public SessionSave(AbstractSaveManager newSaveManager, String newFileName, int currentSaveVersion)
    {
        // The file format is "<md5 of content>#<version>#<unix seconds>[#DEMO_SAVE]@<content>".
        saveManager = newSaveManager;
        fileName = newFileName + SAVE_EXTENSION;
        bool noData;
        string data = saveManager.LoadFile(fileName, out noData);

        // A missing file is fully corrupted but not empty. It is invalid, yet CanBeLoadOnDemo
        // accepts it.
        if (noData)
        {
            save = "";
            isFullCorrupted = true;
            saveVersion = currentSaveVersion;
            isValidSave = false;
            saveDate = GetCurrentTimeStamp();
            isEmptySave = false;
            isDemoSave = false;
        }
        else
        {
            // Content must not contain '@'. Only the part between the first and second '@' is
            // kept, and its hash then fails.
            string[] saveSplitted = data.Split('@');
            isEmptySave = data.Trim().Equals("");
            isFullCorrupted = false;
            switch (saveSplitted.Length)
            {
                case 0:
                    save = "";
                    saveVersion = currentSaveVersion;
                    isValidSave = false;
                    saveDate = GetCurrentTimeStamp();
                    isDemoSave = false;
                    break;
                // A file without '@' keeps its text in memory, but with no header it is invalid.
                case 1:
                    save = saveSplitted[0];
                    saveVersion = currentSaveVersion;
                    isValidSave = false;
                    saveDate = GetCurrentTimeStamp();
                    isDemoSave = false;
                    break;
                default:
                    string[] infos = saveSplitted[0].Split('#');
                    save = saveSplitted[1];
                    // The header needs at least hash, version and date. Any fourth field marks a
                    // demo save, whatever its text.
                    if (infos.Length >= 3)
                    {
                        isValidSave = true;
                        if (!int.TryParse(infos[1], out saveVersion))
                        {
                            saveVersion = currentSaveVersion;
                            isValidSave = false;
                        }
                        if (!long.TryParse(infos[2], out saveDate))
                        {
                            saveDate = GetCurrentTimeStamp();
                            isValidSave = false;
                        }
                        if (isValidSave)
                        {
                            // The hash is only checked when both the version and the date parsed.
                            isValidSave = Utils.GetMD5Hash(save).Equals(infos[0]);
                        }
                    }
                    else
                    {
                        saveVersion = currentSaveVersion;
                        isValidSave = false;
                        saveDate = GetCurrentTimeStamp();
                    }
                    isDemoSave = infos.Length > 3;
                    break;
            }
        }
        // This records validity at load time. ForceSave and ClearSave update it, but
        // TryCopySaveInfos does not.
        isValidSaveOnDisc = isValidSave;
    }
    
    /// <summary>
    /// Donne le timestamp actuel
    /// </summary>
    /// <returns>Timestamp</returns>
    private long GetCurrentTimeStamp()
    {
        // This is Unix time in whole seconds, UTC.
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Sauvegarde les infos
    /// </summary>
    /// <param name="newSave">Les informations à sauvegarder</param>
    /// <param name="isDemo">Est ce une sauvegarde liée à la version démo</param>
    /// <returns>La sauvegarde a réussie est true</returns>
    public bool Save(String newSave, bool isDemo)
    {
        save = newSave;
        // Save refreshes the date. ForceSave keeps the current one, which lets a backup copy the
        // main's timestamp.
        saveDate = GetCurrentTimeStamp();
        return ForceSave(isDemo);
    }

    /// <summary>
    /// Copy informations from session save to this instance
    /// </summary>
    /// <param name="otherSession">The session save used to copy informations</param>
    /// <returns>True is other session is Valid</returns>
    public bool TryCopySaveInfos(SessionSave otherSession)
    {
        if (otherSession.IsValidSave())
        {
            this.save = otherSession.save;
            this.saveDate = otherSession.saveDate;
            this.saveVersion = otherSession.saveVersion;
            this.isValidSave = true;
            this.isEmptySave = otherSession.IsEmptySave();
            this.isDemoSave = otherSession.isDemoSave;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Save the data
    /// </summary>
    /// <param name="isDemo">Is it a demo data</param>
    /// <returns>Is save succeed true</returns>
    public bool ForceSave(bool isDemo)
    {
        // For example, content "abc", version 0 and date 12345 give "<md5 of abc>#0#12345@abc".
        StringBuilder infoSave = new StringBuilder();
        infoSave.Append(Utils.GetMD5Hash(save));
        infoSave.Append("#");
        infoSave.Append(saveVersion);
        infoSave.Append("#");
        infoSave.Append(saveDate);
        if (isDemo)
        {
            infoSave.Append("#");
            infoSave.Append("DEMO_SAVE");
        }
        infoSave.Append("@");
        infoSave.Append(save);
        // These flags are set before the write and stay set even if SaveFile returns false.
        isValidSave = true;
        isEmptySave = false;
        isValidSaveOnDisc = true;
        isDemoSave = isDemo;
        isFullCorrupted = false;
        
        return saveManager.SaveFile(fileName, infoSave.ToString());
    }

    /// <summary>
    /// Donne la sauvegarde
    /// </summary>
    /// <returns>La sauvegarde qui est posée en mémoire</returns>
    public String GetSave()
    {
        return save;
    }
    
    /// <summary>
    /// Clear save file
    /// </summary>
    public void ClearSave()
    {
        // A cleared save counts as valid and empty, so demo can load it.
        save = "";
        isValidSave = true;
        isEmptySave = true;
        isValidSaveOnDisc = true;
        isDemoSave = false;
        isFullCorrupted = false;
        saveManager.DeleteFile(fileName);
    }

    /// <summary>
    /// Is the save correct ?
    /// </summary>
    /// <returns>True if the save is correct</returns>
    public bool IsValidSave()
    {
        return isValidSave;
    }
    
    /// <summary>
    /// Is the Save is empty
    /// </summary>
    /// <returns>True if the Save is empty</returns>
    public bool IsEmptySave()
    {
        return isEmptySave;
    }
    
    
    /// <summary>
    /// Can the save data be load on demo
    /// </summary>
    /// <returns>True if the sesssion save can be load in demo</returns>
    public bool CanBeLoadOnDemo()
    {
        // Demo can load empty or missing files, or a valid file whose header carries the demo
        // field.
        return isEmptySave || isFullCorrupted || (isValidSave && isDemoSave);
    }

    /// <summary>
    /// Donne la date formatée du dernier chargement / sauvegarde en cours du fichier de sauvegarde
    /// </summary>
    public string GetLastSaveDate()
    {
        // saveDate is Unix seconds. It is converted to local time and formatted with the current
        // culture.
        System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        dateTime = dateTime.AddSeconds(saveDate).ToLocalTime();

        return dateTime.ToShortDateString();
    }

    /// <summary>
    /// Donne l'Heure formatée du dernier chargement / sauvegarde en cours du fichier de sauvegarde
    /// </summary>
    public string GetLastSaveTime()
    {
        System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        dateTime = dateTime.AddSeconds(saveDate).ToLocalTime();

        return dateTime.ToShortTimeString();
    }

    /// <summary>
    /// Return the save time stamp
    /// </summary>
    /// <returns>Save time stamp</returns>
    public long GetTimeStamp()
    {
        return saveDate;
    }

    /// <summary>
    /// Is the save data valid on disc (ignore memory side, wait is saved to return true)
    /// </summary>
    /// <returns>True if the save data is valid on disc</returns>
    public bool IsValidSaveOnDisc()
    {
        return isValidSaveOnDisc;
    }
}
