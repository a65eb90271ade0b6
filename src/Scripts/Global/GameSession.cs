using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Une session de jeu c'est une sauvegarde du niveau de l'utilisateur
/// </summary>
public class GameSession
{
    /// <summary>
    /// Le préfixe des fichiers listant les lieux déjà visités
    /// </summary>
    private const string PLACES_SAVED = "places_";
    /// <summary>
    /// Le préfixe des fichiers listant les éléments du journal déjà trouvés
    /// </summary>
    private const string JOURNAL_SAVED = "journal_";
    /// <summary>
    /// Le suffixe des fichiers de sauvegarde de secours
    /// </summary>
    private const string SAVE_BACKUP = "_backup";

    /// <summary>
    /// La version de sauvegarde actuelle des lieux
    /// </summary>
    private const int PLACES_SAVED_VERSION = 0;
    /// <summary>
    /// La version de sauvegarde actuelle des objets de journal
    /// </summary>
    private const int JOURNAL_SAVED_VERSION = 0;
    
    /// <summary>
    /// The current place save
    /// </summary>
    private SessionSave placeSave;
    
    /// <summary>
    /// The current place save backup
    /// </summary>
    private SessionSave placeBackup;
    
    /// <summary>
    /// The current journal save
    /// </summary>
    private SessionSave journalSave;
    
    /// <summary>
    /// The current journal save backup
    /// </summary>
    private SessionSave journalBackup;

    /// <summary>
    /// Construit une nouvelle session
    /// </summary>
    /// <param name="saveId">L'identifant de la sauvegarde chargée</param>
    /// <param name="saveManager">Le gestionnaire de sauvegarde courant</param>
    public GameSession(int saveId, AbstractSaveManager saveManager)
    {
        // Both files share the save id, and each gets a backup file named with "_backup" before
        // the ".cos" extension that SessionSave adds. For example, saveId 2 gives "places_2.cos"
        // and "places_2_backup.cos".
        LoadSession(saveManager, PLACES_SAVED + saveId, PLACES_SAVED_VERSION, out placeSave, out placeBackup);
        LoadSession(saveManager, JOURNAL_SAVED + saveId, JOURNAL_SAVED_VERSION, out journalSave, out journalBackup);
    }

    /// <summary>
    /// Load place save and journal save
    /// </summary>
    /// <param name="saveManager">The current save manager</param>
    /// <param name="fileName">The file name to load</param>
    /// <param name="fileVersion">The current version file</param>
    /// <param name="sessionSave">Place the save in this session save variable</param>
    /// <param name="sessionBackup">Place the backup in this session save variable</param>
    private void LoadSession(AbstractSaveManager saveManager, string fileName, int fileVersion, out SessionSave sessionSave, out SessionSave sessionBackup)
    {
        sessionSave = new SessionSave(saveManager, fileName, fileVersion);
        sessionBackup = new SessionSave(saveManager, fileName + SAVE_BACKUP, fileVersion);
        // The backup is copied only when the main file is invalid and the backup is valid. The
        // copy is made in memory only, so the main file on disc stays as it was and its
        // IsValidSaveOnDisc stays false until the next save.
        if (!sessionSave.IsValidSave() && sessionBackup.IsValidSave())
        {
            sessionSave.TryCopySaveInfos(sessionBackup);
        }
    }

    /// <summary>
    /// Supprime la sauvegarde
    /// </summary>
    public void ClearSave()
    {
        // The backups are deleted too. Otherwise the next LoadSession would find the main file
        // missing and restore it from a still valid backup.
        placeSave.ClearSave();
        placeBackup.ClearSave();

        journalSave.ClearSave();
        journalBackup.ClearSave();
    }

    /// <summary>
    /// Donne les sauvegardes des lieux débloqués
    /// </summary>
    /// <returns>Une chaine de caractère représentant les lieux</returns>
    public String GetPlacesSave()
    {
        return placeSave.GetSave();
    }

    /// <summary>
    /// Sauvegarde les places
    /// </summary>
    /// <param name="save">Les informations à sauvegarder</param>
    /// <param name="isDemo">Est ce une sauvegarde liée à la version démo est true</param>
    public void SavePlaces(String save, bool isDemo)
    {
        SaveSession(placeSave, placeBackup, save, isDemo);
    }

    /// <summary>
    /// Sauvegarde le journal et force une sauvegarde en cas d'échec
    /// </summary>
    /// <param name="save">Les informations à sauvegarder</param>
    /// <param name="isDemo">Est ce une sauvegarde liée à la version démo est true</param>
    public void SaveJournal(String save, bool isDemo)
    {
        // Only a failed journal save forces a later save. A failed place save is ignored here.
        if (!SaveSession(journalSave, journalBackup, save, isDemo))
        {
            GameController.GetInstance().GetLanguageController().ForceNeedSave();
        }
    }

    /// <summary>
    /// Sauvegarde la session
    /// </summary>
    /// <param name="sessionSave">La session à sauvegarder</param>
    /// <param name="sessionBackup">Le backup de la session à sauvegarder</param>
    /// <param name="save">Les informations à sauvegarder</param>
    /// <returns>La fonction a réussie est true</returns>
    private bool SaveSession(SessionSave sessionSave, SessionSave sessionBackup, String save, bool isDemo)
    {
        // Blank or whitespace-only content is never written and returns false. The save must not
        // be null. The backup is written only after the main write succeeded, so a failed main
        // write leaves the previous backup untouched.
        if (!save.Trim().Equals("") && sessionSave.Save(save, isDemo))
        {
            // This copy always succeeds after a successful Save, because Save marks the main as
            // valid. The backup then takes the same content, version and timestamp as the main.
            if (sessionBackup.TryCopySaveInfos(sessionSave))
            {
                if (sessionBackup.ForceSave(isDemo))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Donne les sauvegardes des journaux débloqués
    /// </summary>
    /// <returns>Une chaine de caractère représentant le journal</returns>
    public String GetJournalSave()
    {
        return journalSave.GetSave();
    }
    
    /// <summary>
    /// Does the journal save file is corrupted (not from impossible loading)
    /// </summary>
    /// <returns>true if cos save file is corrupted</returns>
    public bool JounralIsCorrupted()
    {
        // Either file failing its format or hash check at load counts, and so does a missing file.
        // A main that was restored from its backup still counts as corrupted here.
        return !journalSave.IsValidSaveOnDisc() || !journalBackup.IsValidSaveOnDisc();
    }

    /// <summary>
    /// Calcul la date de chargement du dernier fichier
    /// </summary>
    /// <returns>La date au format court</returns>
    public string GetLastSaveDate()
    {
        // The date and time shown come from the place save only.
        return placeSave.GetLastSaveDate();
    }

    /// <summary>
    /// Calcul l'heure de chargement du dernier fichier
    /// </summary>
    /// <returns>L'heure au format court</returns>
    public string GetLastSaveTime()
    {
        return placeSave.GetLastSaveTime();
    }

    /// <summary>
    /// Is place and journal save is valid
    /// </summary>
    /// <returns>True if place and journal save is valid</returns>
    public bool IsValidSave()
    {
        // A main save restored from its backup in LoadSession counts as valid here.
        return placeSave.IsValidSave() && journalSave.IsValidSave();
    }

    /// <summary>
    /// Can the sessions save can be load on demo
    /// </summary>
    /// <returns>True if players can load this save in demo</returns>
    public bool CanBeLoadOnDemo()
    {
        // Both saves must pass. An empty or missing file also passes; see
        // SessionSave.CanBeLoadOnDemo.
        return placeSave.CanBeLoadOnDemo() && journalSave.CanBeLoadOnDemo();
    }

    /// <summary>
    /// Is the Place Save is empty
    /// </summary>
    /// <returns>True if the Save is empty</returns>
    public bool IsEmptyPlaceSave()
    {
        return placeSave.IsEmptySave();
    }
    
    /// <summary>
    /// Is the Journal Save is empty
    /// </summary>
    /// <returns>True if the Save is empty</returns>
    public bool IsEmptyJournalSave()
    {
        return journalSave.IsEmptySave();
    }
}
