/*
 * Holds the save state of one slot: per-place data keyed by PlaceId, the current place and portal,
 * and playtime. It converts these to and from the text strings held by its GameSession. PlaceData
 * entries are created lazily by GetPlaceData or filled by LoadPlacesData or GenerateRandom.
 * SavePlaces writes a header line followed by one line per place. Playtime is currentInGameTime
 * minus loadedTime, and Loop shifts loadedTime so time spent with the main menu active is not
 * counted. GetSaveInfos turns the state into the text shown for a save slot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GameSave
{
    /// <summary>
    /// In both place and journal text, SEPARATOR_A splits lines and SEPARATOR_B splits fields
    /// within a line. SEPARATOR_C and SEPARATOR_E split the rune entries of journal lines in
    /// GetSaveInfos.
    /// </summary>
    public const string SEPARATOR_HEADER = "@";
    public const string SEPARATOR_A = "\n";
    public const string SEPARATOR_B = "#";
    public const string SEPARATOR_C = ";";
    public const string SEPARATOR_D = "=";
    public const string SEPARATOR_E = "$";
    private Dictionary<PlaceId, PlaceData> placeSaves;
    private PlaceId currentPlaceId;
    private int currentPortalId;
    /// <summary>
    /// The last sampled Time.time; Loop refreshes it only while the main menu is inactive.
    /// </summary>
    private float currentInGameTime;
    /// <summary>
    /// The Time.time at which playtime would be zero, so currentInGameTime minus loadedTime is the
    /// playtime in seconds.
    /// </summary>
    private float loadedTime;
    private float lastSaveTime;
    private GameSession gameSession;
    /// <summary>
    /// Set when a place write has been deferred until the next TrySaveJournal.
    /// </summary>
    private bool forcePlaceSave;

    public GameSave(int gameSaveId, AbstractSaveManager saveManager, bool isDemo)
    {
        placeSaves = new Dictionary<PlaceId, PlaceData>();
        currentPlaceId = new PlaceId(LevelType.ABBAYE, 0);
        currentPortalId = 0;
        currentInGameTime = Time.time;
        loadedTime = currentInGameTime;
        lastSaveTime = currentInGameTime;
        forcePlaceSave = false;
        gameSession = new GameSession(gameSaveId, saveManager);
    }

    public void Loop()
    {
        // While the main menu is active nothing is sampled, so the gap shows up as a jump on the
        // first frame after it closes.
        if (!GameController.GetInstance().GetUIController().mainMenu.gameObject.activeSelf)
        {
            float newTime = Time.time;
            // A jump of one second or more is cut out of playtime. With currentInGameTime 100,
            // loadedTime 40 and a new time of 130, loadedTime becomes 70 and playtime stays 60.
            // Any single frame gap of a second or more is cut out the same way.
            if (Mathf.Abs(newTime - currentInGameTime) >= 1)
            {
                loadedTime = loadedTime - currentInGameTime + newTime;
            }
            currentInGameTime = newTime;
        }
    }

    public void LaunchSave()
    {
        lastSaveTime = Time.time;
    }

    public PlaceData GetPlaceData(Place place)
    {
        return GetPlaceData(GameController.GetInstance().GetPlaceController().levelDefinition.SearchPlaceId(place));
    }

    public PlaceData GetPlaceData(LevelType level, int placeId)
    {
        return GetPlaceData(new PlaceId(level, placeId));
    }

    /// <summary>
    /// Creates, caches and returns a PlaceData from the level definition the first time an id is
    /// asked for, so the same id always yields the same object.
    /// </summary>
    public PlaceData GetPlaceData(PlaceId id)
    {
        if (!placeSaves.TryGetValue(id, out PlaceData placeData))
        {
            placeData = new PlaceData(GameController.GetInstance().GetPlaceController().levelDefinition.GetPlaceDefinition(id));
            placeSaves.Add(id, placeData);
        }
        return placeData;
    }

    public void SetCurrentPortal(PlaceId newCurrentPlaceId, int newCurrentPortalId)
    {
        currentPlaceId = newCurrentPlaceId;
        currentPortalId = newCurrentPortalId;
    }

    public PortalLoader GetCurrentPortal()
    {
        return new PortalLoader()
        {
            level = currentPlaceId.level,
            placeId = currentPlaceId.id,
            portalId = currentPortalId
        };
    }

    public void SavePlace(Place place)
    {
        SavePlace(place, false);
    }
    /// <summary>
    /// With waitNextJournalSave the place is captured now, but the full write waits for
    /// TrySaveJournal. Otherwise every place is written at once.
    /// </summary>
    public void SavePlace(Place place, bool waitNextJournalSave)
    {
        GetPlaceData(place).SavePlace(place);
        if (waitNextJournalSave)
        {
            forcePlaceSave = true;
        }
        else
        {
            SavePlaces();
            forcePlaceSave = false;
        }
    }

    public void SavePlaces()
    {
        GameController gameController = GameController.GetInstance();
        StringBuilder builder = new();
        bool isDemo;
        // Without a GameController, the demo flag comes from the current platform instead.
        if (gameController == null)
        {// Editor
            isDemo = AbstractPlateform.GetCurrentPlateform().IsDemo();
        }
        else
        {
            isDemo = gameController.GetPlateformController().IsDemo();
        }
        // The header line is current place, portal and whole seconds of playtime, separated by
        // SEPARATOR_B. Each place then adds a line of its id and serialized data.
        builder.Append(currentPlaceId.ToString());
        builder.Append(SEPARATOR_B);
        builder.Append(currentPortalId);
        builder.Append(SEPARATOR_B);
        builder.Append(((int)(currentInGameTime - loadedTime)).ToString());
        foreach (PlaceId placeDataId in placeSaves.Keys)
        {
            if (placeSaves.TryGetValue(placeDataId, out PlaceData placeData))
            {
                builder.Append(SEPARATOR_A);
                builder.Append(placeDataId.ToString());
                builder.Append(SEPARATOR_B);
                builder.Append(placeData.GetSerializedData());
            }
        }
        // The journal is written, if it needs it, before the place text is handed to the session.
        SaveJournalIfNeed();
        gameSession.SavePlaces(builder.ToString(), isDemo);
        lastSaveTime = Time.time;
    }

    public void TrySaveJournal()
    {
        if (forcePlaceSave)
        {
            SavePlaces();
            forcePlaceSave = false;
        }
        SaveJournalIfNeed();
    }

    private void SaveJournalIfNeed()
    {
        GameController gameController = GameController.GetInstance();
        if(gameController != null)
        {
            LanguageController languageController = gameController.GetLanguageController();
            // Writes the journal when the language controller reports changes or the session
            // reports its journal as corrupted; it does nothing without a GameController.
            if(languageController.NeedSave() || gameSession.JounralIsCorrupted())
            {
                gameSession.SaveJournal(GameController.GetInstance().GetLanguageController().GetSerializedData(), gameController.GetPlateformController().IsDemo());
            }
        }
    }

    public void LoadPlacesData(LevelDefinition levelDefinition)
    {
        string[] placesLines = gameSession.GetPlacesSave().Split(SEPARATOR_A);
        if (placesLines.Length > 0)
        {
            string[] headerParts = placesLines[0].Split(SEPARATOR_B);
            // The header needs at least three fields, otherwise no place data is loaded and the
            // current place stays as it was. An unparsable portal falls back to 0 and unparsable
            // seconds to 0.
            if (headerParts.Length >= 3)
            {
                currentPlaceId = new PlaceId(headerParts[0]);
                if (!int.TryParse(headerParts[1], out currentPortalId))
                {
                    currentPortalId = 0;
                }
                if (!float.TryParse(headerParts[2], out loadedTime))
                {
                    loadedTime = 0;
                }
                // Turns the saved seconds back into an origin. Saved 300 s at Time.time 12 gives
                // loadedTime −288, so GetGameTime returns 300.
                loadedTime = currentInGameTime - loadedTime;
                for (int i = 1; i < placesLines.Length; i++)
                {
                    string[] placeParts = placesLines[i].Split(SEPARATOR_B);
                    if (placeParts.Length != 0)
                    {
                        PlaceId placeDataId = new(placeParts[0]);
                        PlaceDefinition placeDefinition = levelDefinition.GetPlaceDefinition(placeDataId);
                        // Lines whose id has no definition in the level are skipped.
                        if (placeDefinition != null)
                        {
                            PlaceData placeData = new(placeDefinition);
                            if (placeParts.Length > 1)
                            {
                                placeData.LoadData(placeParts[1]);
                            }
                            else
                            {
                                placeData.LoadData("");
                            }
                            // Each id may appear once and must not already be cached, since
                            // Dictionary.Add throws on a repeated key.
                            placeSaves.Add(placeDataId, placeData);
                        }
                    }
                }
            }
        }
    }

    public string[] LoadJournalData()
    {
        string[] journalLines = gameSession.GetJournalSave().Split(SEPARATOR_A);
        // Always returns exactly five lines. Missing ones become empty strings and lines past the
        // fifth are dropped.
        string[] finalLines = new string[5];
        for (int i = 0; i < finalLines.Length; i++)
        {
            if (i < journalLines.Length)
            {
                finalLines[i] = journalLines[i];
            }
            else
            {
                finalLines[i] = "";
            }
        }
        return finalLines;
    }

    public void ClearAllData()
    {
        currentInGameTime = Time.time;
        loadedTime = currentInGameTime;
        lastSaveTime = currentInGameTime;
        currentPlaceId = new PlaceId(LevelType.ABBAYE, 0);
        gameSession.ClearSave();
        placeSaves.Clear();
    }

    public GameSession GetGameSession()
    {
        return gameSession;
    }

    public PlaceId GetCurrentPlaceId()
    {
        return currentPlaceId;
    }

    public int GetCurrentPortalId()
    {
        return currentPortalId;
    }

    /// <summary>
    /// Fills one PlaceData per non-null definition in each level list with a random state per
    /// interactive. Each state is drawn from 0 up to, but not including, that interactive's state
    /// count. placeSaves must not already hold any of these ids, since Add throws on a repeated
    /// key.
    /// </summary>
    public void GenerateRandom(LevelDefinition levelDefinition)
    {
        for (int i = 0; i < levelDefinition.abbayePlaces.Length; i++)
        {
            PlaceDefinition definition = levelDefinition.abbayePlaces[i];
            if (definition != null)
            {
                PlaceData data = new(definition);
                for (int j = 0; j < definition.interactivesNbStates.Length; j++)
                {
                    data.SetState(j, UnityEngine.Random.Range(0, definition.interactivesNbStates[j]));
                }
                placeSaves.Add(new PlaceId(LevelType.ABBAYE, i), data);
            }
        }
        for (int i = 0; i < levelDefinition.fortPlaces.Length; i++)
        {
            PlaceDefinition definition = levelDefinition.fortPlaces[i];
            if (definition != null)
            {
                PlaceData data = new(definition);
                for (int j = 0; j < definition.interactivesNbStates.Length; j++)
                {
                    data.SetState(j, UnityEngine.Random.Range(0, definition.interactivesNbStates[j]));
                }
                placeSaves.Add(new PlaceId(LevelType.FORT, i), data);
            }
        }
        for (int i = 0; i < levelDefinition.jardinPlaces.Length; i++)
        {
            PlaceDefinition definition = levelDefinition.jardinPlaces[i];
            if (definition != null)
            {
                PlaceData data = new(definition);
                for (int j = 0; j < definition.interactivesNbStates.Length; j++)
                {
                    data.SetState(j, UnityEngine.Random.Range(0, definition.interactivesNbStates[j]));
                }
                placeSaves.Add(new PlaceId(LevelType.JARDIN, i), data);
            }
        }
        for (int i = 0; i < levelDefinition.fabriquePlaces.Length; i++)
        {
            PlaceDefinition definition = levelDefinition.fabriquePlaces[i];
            if (definition != null)
            {
                PlaceData data = new(definition);
                for (int j = 0; j < definition.interactivesNbStates.Length; j++)
                {
                    data.SetState(j, UnityEngine.Random.Range(0, definition.interactivesNbStates[j]));
                }
                placeSaves.Add(new PlaceId(LevelType.FABRIQUE, i), data);
            }
        }
        for (int i = 0; i < levelDefinition.exilPlaces.Length; i++)
        {
            PlaceDefinition definition = levelDefinition.exilPlaces[i];
            if (definition != null)
            {
                PlaceData data = new(definition);
                for (int j = 0; j < definition.interactivesNbStates.Length; j++)
                {
                    data.SetState(j, UnityEngine.Random.Range(0, definition.interactivesNbStates[j]));
                }
                placeSaves.Add(new PlaceId(LevelType.EXIL, i), data);
            }
        }
        for (int i = 0; i < levelDefinition.simulationPlaces.Length; i++)
        {
            PlaceDefinition definition = levelDefinition.simulationPlaces[i];
            if (definition != null)
            {
                PlaceData data = new(definition);
                for (int j = 0; j < definition.interactivesNbStates.Length; j++)
                {
                    data.SetState(j, UnityEngine.Random.Range(0, definition.interactivesNbStates[j]));
                }
                placeSaves.Add(new PlaceId(LevelType.SIMULATION, i), data);
            }
        }
    }

    public float GetGameTime()
    {
        return currentInGameTime - loadedTime;
    }

    public int GetLastSaveTimeInMinutes()
    {
        // Whole minutes since the last save, truncated; 150 s gives 2.
        return (int)(Time.time - lastSaveTime) / 60;
    }

    public void GetSaveInfos(Text saveName, Text saveTime, Text saveRunes)
    {
        GameController gameController = GameController.GetInstance();
        SelectSaveMainMenu saveMainMenu = gameController.GetUIController().mainMenu.selectSaveMenu;
        // An empty slot shows only the translated empty label, in upper case, and clears the other
        // texts.
        if (IsEmptySave())
        {
            saveName.text = saveMainMenu.saveEmptyI18n.GetTranslation(GameController.GetInstance().GetPlateformController().GetOptions().i18n).ToUpper();
            if (saveTime != null)
            {
                saveTime.text = "";
            }
            if (saveRunes != null)
            {
                saveRunes.text = "";
            }
        }
        else
        {
            I18nType i18nType = gameController.GetPlateformController().GetOptions().i18n;

            int placeSerieIndex;
            // Maps the current place to an index into levelsI18n. For example, ABBAYE ids below 6
            // give 0, and FORT ids 3 to 8 give 2. Any level not listed gives 8.
            switch (currentPlaceId.level)
            {
                case LevelType.ABBAYE:
                    if (currentPlaceId.id < 6)
                    {
                        placeSerieIndex = 0;
                    }
                    else
                    {
                        placeSerieIndex = 1;
                    }
                    break;
                case LevelType.FORT:
                    if (currentPlaceId.id > 2 && currentPlaceId.id < 9)
                    {
                        placeSerieIndex = 2;
                    }
                    else
                    {
                        placeSerieIndex = 3;
                    }
                    break;

                case LevelType.JARDIN:
                    placeSerieIndex = 4;
                    break;

                case LevelType.FABRIQUE:
                    if (currentPlaceId.id < 16 && currentPlaceId.id != 3 && currentPlaceId.id != 6)
                    {
                        placeSerieIndex = 5;
                    }
                    else
                    {
                        placeSerieIndex = 6;
                    }
                    break;

                case LevelType.EXIL:
                    placeSerieIndex = 7;
                    break;

                default:
                    placeSerieIndex = 8;
                    break;
            }
            // $1 becomes the level name, and $2 and $3 the session's last save date and time.
            saveName.text = saveMainMenu.saveNameI18n.GetTranslation(i18nType).Replace("$1", saveMainMenu.levelsI18n[placeSerieIndex].GetTranslation(i18nType)).Replace("$2", gameSession.GetLastSaveDate()).Replace("$3", gameSession.GetLastSaveTime()).ToUpper();
            if (saveTime != null)
            {
                int diffTime = (int)(GetGameTime() / 60);
                int minutes = diffTime / 60;
                int seconds = diffTime % 60;
                saveTime.text = saveMainMenu.saveTimeI18n.GetTranslation(i18nType).Replace("$1", minutes.ToString()).Replace("$2", seconds.ToString()).ToUpper();
            }
            if (saveRunes != null)
            {
                string[] journalLines = LoadJournalData();
                int totalRunes = 0;
                // Counts runes across all five journal lines. Only the first SEPARATOR_B field of
                // each line is used, split by SEPARATOR_C into entries. An entry counts when its
                // first SEPARATOR_E field parses to the VALIDATED state.
                foreach (string journalLine in journalLines)
                {
                    string[] runesData = journalLine.Split(SEPARATOR_B);
                    if (runesData.Length > 0)
                    {
                        string[] runesParts = runesData[0].Split(SEPARATOR_C);
                        foreach (string runePart in runesParts)
                        {
                            string[] runeData = runePart.Split(GameSave.SEPARATOR_E);
                            if (int.TryParse(runeData[0], out int level))
                            {
                                if (level == (int)RuneStateData.VALIDATED)
                                {
                                    totalRunes++;
                                }
                            }
                        }
                    }
                }
                saveRunes.text = saveMainMenu.saveRuneI18n.GetTranslation(i18nType).Replace("$1", totalRunes.ToString()).Replace("$2", LanguageController.NB_RUNES.ToString()).ToUpper();
            }
        }
    }

    public bool IsEmptySave()
    {
        // && binds tighter than ||, so the slot is empty with no session or with both the journal
        // and the place saves empty.
        return gameSession == null || gameSession.IsEmptyJournalSave() && gameSession.IsEmptyPlaceSave();
    }
    public bool IsCorrupted()
    {
        return gameSession == null || !gameSession.IsValidSave();
    }

    public bool CanBeLoadOnDemo()
    {
        // Besides the session check, the current place must be an ABBAYE place with an id of at
        // most 11, or 16 or 29.
        return (gameSession == null || gameSession.CanBeLoadOnDemo()) && (currentPlaceId.level == LevelType.ABBAYE && (currentPlaceId.id <= 11 || currentPlaceId.id == 16 || currentPlaceId.id == 29));
    }
}
