/*
 * Queued save layer for three slots of journal and places files, each with a backup, plus one
 * settings file. Every file's text is held in an in-memory cache, and reads are served only from
 * it. PreLoadData fills the cache by queuing a load per file. Saves and deletes change the cache
 * at once and queue the disk work, which a PCSaveManager on the Local folder performs as plain
 * text. Each Loop call runs at most one queued operation, so callers keep calling it until
 * HasOperationInProgress is false.
 */
using System.Collections.Generic;

public class PS4SaveManager : AbstractSaveManager
{
    /// <summary>
    /// The three arrays are parallel: entry i of fileDirs and fileTitles belongs to entry i here.
    /// They must keep the same length and order, and a duplicate file name makes the constructor's
    /// Dictionary.Add throw.
    /// </summary>
    private static string[] filesToLoad = { "journal_0.cos", "journal_0_backup.cos", "places_0.cos", "places_0_backup.cos",
        "journal_1.cos", "journal_1_backup.cos", "places_1.cos", "places_1_backup.cos",
        "journal_2.cos", "journal_2_backup.cos", "places_2.cos", "places_2_backup.cos", "cos_settings.cos"
    };

    private static string[] fileDirs = { "Journal1", "Journal1Backup", "Save1", "Save1Backup",
        "Journal2", "Journal2Backup", "Save2", "Save2Backup",
        "Journal3", "Journal3Backup", "Save3", "Save3Backup", "CosSettings"
    };

    private static string[] fileTitles = { "Journal Data 1", "Journal Data 1 (Backup)", "Save Data 1", "Save Data 1 (Backup)",
        "Journal Data 2", "Journal Data 2 (Backup)", "Save Data 2", "Save Data 2 (Backup)",
        "Journal Data 3", "Journal Data 3 (Backup)", "Save Data 3", "Save Data 3 (Backup)", "Settings"
    };

    public enum PS4SaveOperationType
    {
        LOAD,
        SAVE,
        DELETE
    }

    public class PS4SaveOperation
    {
        public PS4SaveOperationType operationType;
        public string fileName;
        public string save;
        public PS4SaveOperation(PS4SaveOperationType newOperationType, string newFileName, string newSave)
        {
            this.operationType = newOperationType;
            this.fileName = newFileName;
            this.save = newSave;
        }
    }

    private Dictionary<string, string> saveByFiles;
    private Dictionary<string, string> dirByFiles;
    private Dictionary<string, string> titleByFiles;
    private HashSet<string> corruptedFiles;
    /// <summary>
    /// Pending disk work, run in arrival order, one item per Loop call.
    /// </summary>
    private Queue<PS4SaveOperation> operations;
    private string nextfile;

    private PCSaveManager pcSaveManager;

    public PS4SaveManager()
    {
        this.pcSaveManager = new PCSaveManager("");
        this.saveByFiles = new Dictionary<string, string>();
        this.dirByFiles = new Dictionary<string, string>();
        this.titleByFiles = new Dictionary<string, string>();
        this.operations = new Queue<PS4SaveOperation>();
        this.corruptedFiles = new HashSet<string>();
        for (int i = 0; i < filesToLoad.Length; i++)
        {
            this.dirByFiles.Add(filesToLoad[i], fileDirs[i]);
            this.titleByFiles.Add(filesToLoad[i], fileTitles[i]);
        }
    }

    public void PreLoadData()
    {
        foreach (string fileToLoad in filesToLoad)
        {
            this.operations.Enqueue(new PS4SaveOperation(PS4SaveOperationType.LOAD, fileToLoad, ""));
        }
        // Only the first of the 13 loads runs now; the other 12 wait for later Loop calls. Until
        // its load has run, a file reads as empty.
        Loop();
    }

    public void Loop()
    {
        // IsBusy returns false here, so a queued operation starts as soon as Loop is called.
        if (!IsBusy() && this.operations.Count > 0)
        {
            PS4SaveOperation operation = this.operations.Dequeue();
            switch (operation.operationType)
            {
                case PS4SaveOperationType.LOAD:
                    this.nextfile = operation.fileName;
                    // Remove then Add replaces any cached text with what is on disk.
                    if (this.saveByFiles.ContainsKey(this.nextfile))
                    {
                        this.saveByFiles.Remove(this.nextfile);
                    }
                    bool corrupted;
                    // The read's corrupted flag is not kept, and a failed read caches an empty
                    // string.
                    this.saveByFiles.Add(this.nextfile, this.pcSaveManager.LoadFile(this.nextfile, out corrupted));
                    break;
                case PS4SaveOperationType.SAVE:
                    this.nextfile = operation.fileName;
                    this.pcSaveManager.SaveFile(operation.fileName, operation.save);
                    break;
                case PS4SaveOperationType.DELETE:
                    this.pcSaveManager.DeleteFile(operation.fileName);
                    break;
            }
        }
    }

    public bool HasOperationInProgress()
    {
        return IsBusy() || this.operations.Count > 0;
    }

    private bool IsBusy()
    {
        return false;
    }

    public string LoadFile(string fileName, out bool isCorrupted)
    {
        string contents;
        // Files never loaded or saved read as empty rather than failing.
        if (!this.saveByFiles.TryGetValue(fileName, out contents))
        {
            contents = "";
        }
        isCorrupted = false;
        if (isCorrupted)
        {
            return "";
        }
        return contents;
    }

    public bool SaveFile(string fileName, string save)
    {
        if (this.corruptedFiles.Contains(fileName))
        {
            this.corruptedFiles.Remove(fileName);
            this.operations.Enqueue(new PS4SaveOperation(PS4SaveOperationType.DELETE, fileName, ""));
        }
        // The cache is updated before the write is queued, so LoadFile right after SaveFile
        // returns the new text even before the disk write runs.
        if (this.saveByFiles.ContainsKey(fileName))
        {
            this.saveByFiles.Remove(fileName);
        }
        this.saveByFiles.Add(fileName, save);
        this.operations.Enqueue(new PS4SaveOperation(PS4SaveOperationType.SAVE, fileName, save));
        // This runs the oldest queued operation, which may not be this save if others are pending.
        Loop();
        return true;
    }

    public void DeleteFile(string fileName)
    {
        if (this.corruptedFiles.Contains(fileName))
        {
            this.corruptedFiles.Remove(fileName);
        }
        if (this.saveByFiles.ContainsKey(fileName))
        {
            this.saveByFiles.Remove(fileName);
        }
        this.operations.Enqueue(new PS4SaveOperation(PS4SaveOperationType.DELETE, fileName, ""));
        Loop();
    }

    /// <summary>
    /// No encryption here: Encrypt and Decrypt return their input unchanged.
    /// </summary>
    public string Encrypt(string input)
    {
        return input;
    }

    public string Decrypt(string input)
    {
        return input;
    }

    public void OnEnd()
    {
    }

    public void Reset()
    {
    }

    public bool IsInitialized()
    {
        return true;
    }

    public bool HasLoadDemoSave()
    {
        return false;
    }
}
