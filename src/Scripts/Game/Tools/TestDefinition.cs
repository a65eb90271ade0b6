/*
 * Describes an automated test as an asset: a starting portal, a save to load, a time-scale cap and
 * an ordered list of steps. Record takes a snapshot of the current place: scene name, cover mode,
 * player animation, head display, and the state of each operated, interactive, portal and puzzle.
 * SaveRecord stores an array of such snapshots as the reference. CompareRecord later checks a
 * fresh array against that reference and logs every difference through PrintError, without
 * stopping at the first one. The nested types are Serializable so the reference records persist
 * inside the asset.
 */
using System;
using UnityEngine;

public class TestDefinition : ScriptableObject {

    public PortalLoader startPortal;
    public TestSave save;
    public float timeScaleMax;

    /// <summary>
    /// Steps of the test. HasValidRecord treats their count as the number of reference records
    /// required.
    /// </summary>
    public TestDefinitionItem[] items;
    /// <summary>
    /// Reference snapshots, matched to steps by index. SaveRecord replaces the whole array.
    /// </summary>
    public TestRecord[] testRecord;
    /// <summary>
    /// Local time of the last SaveRecord, formatted as day-month-year hours:minutes.
    /// </summary>
    public string recordDate;

    public bool HasRecord() {
        return testRecord != null && testRecord.Length > 0;
    }

    /// <summary>
    /// True only when the number of records equals the number of items and each record and its
    /// interactives array are non-null. The other state arrays are not checked here. For example, 3
    /// items with 2 records returns false.
    /// </summary>
    public bool HasValidRecord() {
        if (HasRecord() && testRecord.Length == items.Length) {
            for (int i = 0; i < testRecord.Length; i++) {
                if (testRecord[i] == null || testRecord[i].interactivesRecords == null) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Static because it reads only live game state. Array order follows the place's collections,
    /// and CompareRecordStates relies on that order to pair entries by index.
    /// </summary>
    public static TestRecord Record() {
        TestRecord record = new TestRecord();
        GameController controller = GameController.GetInstance();
        Place place = controller.GetPlaceController().GetCurrentPlace();
        record.placeName = place.gameObject.scene.name;
        record.isCover = controller.IsOnCoverZone();
        record.playerAnimatorType = place.GetPlayerSpecificAnimation();
        record.playerHeadDisplayed = place.DisplayPlayerHead();

        // Each array gets one entry per slot in the place's collection. A null slot still yields
        // an entry, which StateRecord names "Invalid".
        record.operatedsRecords = new TestRecord.StateRecord[place.allOperateds.values.Length];
        for (int i = 0; i < record.operatedsRecords.Length; i++) {
            record.operatedsRecords[i] = new TestRecord.StateRecord(place.allOperateds.values[i]);
        }

        record.interactivesRecords = new TestRecord.StateRecord[place.allInteractives.values.Length];
        for (int i = 0; i < record.interactivesRecords.Length; i++) {
            record.interactivesRecords[i] = new TestRecord.StateRecord(place.allInteractives.values[i]);
        }

        record.portalsRecords = new TestRecord.StateRecord[place.portals.values.Length];
        for (int i = 0; i < record.portalsRecords.Length; i++) {
            record.portalsRecords[i] = new TestRecord.StateRecord(place.portals.values[i]);
        }

        record.puzzlesRecords = new TestRecord.StateRecord[place.puzzles.values.Length];
        for (int i = 0; i < record.puzzlesRecords.Length; i++) {
            record.puzzlesRecords[i] = new TestRecord.StateRecord(place.puzzles.values[i]);
        }

        return record;
    }

    /// <summary>
    /// Pairs each new record with the reference record at the same index. newTestRecord must not be
    /// longer than the reference array, because testRecord[i] is read for each of its indices.
    /// </summary>
    public void CompareRecord(TestRecord[] newTestRecord, string testName) {
        if (HasValidRecord()) {

            for (int i = 0; i < newTestRecord.Length; i++) {
                TestRecord referenceRecord = testRecord[i];
                TestRecord compareRecord = newTestRecord[i];

                // A null reference place name always counts as a mismatch.
                if (referenceRecord.placeName == null || !referenceRecord.placeName.Equals(compareRecord.placeName)) {
                    PrintError(compareRecord.placeName, testName, i, "Invalid Place - Value: " + referenceRecord.placeName + " Expected: " + compareRecord.placeName);
                }

                if (referenceRecord.isCover != compareRecord.isCover) {
                    PrintError(compareRecord.placeName, testName, i, "Invalid Cover Mode - Value: " + referenceRecord.isCover + " Expected: " + compareRecord.isCover);
                }

                if (referenceRecord.playerAnimatorType != compareRecord.playerAnimatorType) {
                    PrintError(compareRecord.placeName, testName, i, "Invalid Player Animator Type - Value: " + referenceRecord.playerAnimatorType + " Expected: " + compareRecord.playerAnimatorType);
                }

                if (referenceRecord.playerHeadDisplayed != compareRecord.playerHeadDisplayed) {
                    PrintError(compareRecord.placeName, testName, i, "Invalid Player Head Displayed - Value: " + referenceRecord.playerHeadDisplayed + " Expected: " + compareRecord.playerHeadDisplayed);
                }

                // Each element kind is compared separately, so differences in one kind never hide
                // differences in another.
                CompareRecordStates(compareRecord.placeName, testName, i, referenceRecord.operatedsRecords, compareRecord.operatedsRecords, "Operated");
                CompareRecordStates(compareRecord.placeName, testName, i, referenceRecord.interactivesRecords, compareRecord.interactivesRecords, "Interactive");
                CompareRecordStates(compareRecord.placeName, testName, i, referenceRecord.portalsRecords, compareRecord.portalsRecords, "Portal");
                CompareRecordStates(compareRecord.placeName, testName, i, referenceRecord.puzzlesRecords, compareRecord.puzzlesRecords, "Puzzle");
            }

        } else {
            Debug.LogError("No Valid Record on test " + testName);
        }
    }

    /// <summary>
    /// Pairs entries by position up to the shorter length and compares name, state and flag. Extra
    /// entries in the new array are reported as added; extra entries in the old array are reported
    /// as removed. For example, with an old length of 4 and a new length of 6, indices 0–3 are
    /// compared, new[4] and new[5] are reported as added, and the removed loop does not run.
    /// </summary>
    private void CompareRecordStates(string placeName, string testName, int step, TestRecord.StateRecord[] oldRecordStates, TestRecord.StateRecord[] newRecordStates, string elementName) {

        for (int i = 0; i < Mathf.Min(oldRecordStates.Length, newRecordStates.Length); i++) {

            // Because pairing is by index, inserting one element early in the list shifts all
            // later pairs, and each of them then reports a name change.
            if (oldRecordStates[i].name != newRecordStates[i].name) {
                PrintError(placeName, testName, step, elementName + " " + oldRecordStates[i].name + " become " + newRecordStates[i].name);
            }
            if (oldRecordStates[i].state != newRecordStates[i].state) {
                PrintError(placeName, testName, step, "Invalid " + elementName + " State " + newRecordStates[i].name + " - Value: " + newRecordStates[i].state + " Expected: " + oldRecordStates[i].state);
            }
            if (oldRecordStates[i].flag != newRecordStates[i].flag) {
                PrintError(placeName, testName, step, "Invalid " + elementName + " Flag " + newRecordStates[i].name + " - Value: " + newRecordStates[i].flag + " Expected: " + oldRecordStates[i].flag);
            }
        }

        for (int i = oldRecordStates.Length; i < newRecordStates.Length; i++) {
            PrintError(placeName, testName, step, elementName + " " + newRecordStates[i].name + " has been added");
        }

        for (int i = newRecordStates.Length; i < oldRecordStates.Length; i++) {
            PrintError(placeName, testName, step, elementName + " " + oldRecordStates[i].name + " has been removed");
        }
    }

    /// <summary>
    /// All comparison errors share this format, so each log line names the step index, the test and
    /// the place.
    /// </summary>
    private void PrintError(string placeName, string testName, int step, string message) {
        Debug.LogError("Error on step " + step + " of test " + testName + " in place " + placeName + ": " + message);
    }

    /// <summary>
    /// Stores the caller's array itself, not a copy, so later changes made through that array show
    /// up in the reference.
    /// </summary>
    public void SaveRecord(TestRecord[] newTestRecords) {
        testRecord = newTestRecords;
        recordDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm");
    }

    /// <summary>
    /// A single test step. Serializable so the steps can be stored inside the asset.
    /// </summary>
    [Serializable]
    public class TestDefinitionItem {
        public TestDefinitionItemType type;
        public AbstractInteractiveLoader interactive;
        public PortalLoader portal;
        public Vector3 offset;
        public bool flag;
        public float value;
        public int valueInt;
        public TestUiITemType uiItemType;
        public TestDefinition subTest;
        public ItemType item;
        public TestSave testSave;
        public AbstractInteractiveState.OperadedOperator op;
        public bool flag2;
        public LanguageType languageType;
    }

    [Serializable]
    public class TestRecord {
        public string placeName;
        public bool isCover;
        public HumanoidAnimatorType playerAnimatorType;
        public bool playerHeadDisplayed;
        public StateRecord[] operatedsRecords;
        public StateRecord[] interactivesRecords;
        public StateRecord[] portalsRecords;
        public StateRecord[] puzzlesRecords;

        [Serializable]
        public class StateRecord {
            public string name;
            public int state;
            public bool flag;

            /// <summary>
            /// Operated elements record only their state; the flag stays false.
            /// </summary>
            public StateRecord(AbstractOperated operated) {
                if (operated == null) {
                    name = "Invalid";
                    state = -1;
                    flag = false;
                } else {
                    name = operated.name;
                    state = operated.GetState();
                    flag = false;
                }
            }

            /// <summary>
            /// For a stateful interactive, the flag records whether the player can currently use
            /// it.
            /// </summary>
            public StateRecord(AbstractStatefullInteractive interactive) {
                if (interactive == null) {
                    name = "Invalid";
                    state = -1;
                    flag = false;
                } else {
                    name = interactive.name;
                    state = interactive.GetState();
                    flag = interactive.CanBeUsedByPlayer();
                }
            }

            /// <summary>
            /// Portals have no numeric state, so state is fixed at -1 and the flag records whether
            /// the portal is open. A null portal and a closed portal therefore differ only in name.
            /// </summary>
            public StateRecord(Portal portal) {
                if (portal == null) {
                    name = "Invalid";
                    state = -1;
                    flag = false;
                } else {
                    name = portal.name;
                    state = -1;
                    flag = portal.IsOpen();
                }
            }

            /// <summary>
            /// Puzzles record only their state; the flag stays false.
            /// </summary>
            public StateRecord(AbstractPuzzle puzzle) {
                if (puzzle == null) {
                    name = "Invalid";
                    state = -1;
                    flag = false;
                } else {
                    name = puzzle.name;
                    state = puzzle.GetState();
                    flag = false;
                }
            }
        }
    }

    public enum TestDefinitionItemType {
        INTERACTIVE,
        PORTAL,
        MOVE,
        UI,
        INSTRUCTIONS,
        ITEM,
        RELOAD,
        WAIT,
        FOLLOW,
        CONDITION,
        RANDOM,
        HIDE,
        PUZZLE
    }

    public enum TestUiITemType {
        CLOSE_JOURNAL,
        CLOSE_ZOOM,
        CLOSE_INVENTORY,
        SOLVE_VISIOCOM,
        TERMINAL_TRAVEL_SCREEN,
        TERMINAL_LINK_SCREEN,
        TELEPORT,
        SOLVE_LINK,
        SOLVE_PAGE,
        OPEN_JOURNAL,
        CLOSE_LANGUAGE_POPUP
    }
}
