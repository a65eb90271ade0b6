/*
 * Keeps the saved state of one place's interactives: an int state per interactive index and a set
 * of indices flagged as used. It is seeded from the definition's default states and rebuilt
 * wholesale from a live Place by SavePlace. GetSerializedData and LoadData convert it to and from
 * a compact string, which is cached and rebuilt only after a change.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PlaceData
{

    private Dictionary<int, int> states;
    public HashSet<int> interactiveUsedFlags;
    /// <summary>
    /// Dirty flag for serialized; every mutator sets it, and LoadData clears it because its input
    /// is already the serialized form.
    /// </summary>
    private bool needComputeSerialized;
    private string serialized;

    public PlaceData(PlaceDefinition placeDefinition)
    {
        states = new Dictionary<int, int>();
        interactiveUsedFlags = new HashSet<int>();
        needComputeSerialized = true;
        serialized = "";
        for (int i = 0; i < placeDefinition.interactivesDefaultStates.Length; i++)
        {
            int defaultState = placeDefinition.interactivesDefaultStates[i];
            // A default of -1 gives the interactive no entry, so HasSaveState is false and
            // GetState returns 0 for it.
            if (defaultState != -1)
            {
                states.Add(i, defaultState);
            }
        }

    }

    public bool HasSaveState(int id)
    {
        return states.ContainsKey(id);
    }

    public int GetState(int id)
    {
        int value;
        if (states.TryGetValue(id, out value))
        {
            return value;
        }
        else
        {
            return 0;
        }
    }

    public bool InteractiveHasBeenFlagUsed(int interactiveId)
    {
        return interactiveUsedFlags.Contains(interactiveId);
    }

    /// <summary>
    /// Replaces any existing entry, so only the last state set for an id is kept.
    /// </summary>
    public void SetState(int id, int newState)
    {
        if (states.ContainsKey(id))
        {
            states.Remove(id);
        }
        states.Add(id, newState);
        needComputeSerialized = true;
    }

    public void SavePlace(Place place)
    {
        // Both collections are rebuilt from scratch; only interactives whose ToSave is true keep a
        // state, keyed by their index in allInteractives.
        states.Clear();
        interactiveUsedFlags.Clear();
        for (int i = 0; i < place.allInteractives.values.Length; i++)
        {
            AbstractInteractive interactive = place.allInteractives.values[i];
            if (interactive != null)
            {
                if (interactive.ToSave())
                {
                    states.Add(i, interactive.GetState());
                }
                if (interactive.HasBeenFlagUsed())
                {
                    interactiveUsedFlags.Add(i);
                }
            }

        }
        needComputeSerialized = true;
    }

    /// <summary>
    /// Expects the format written by GetSerializedData: "2=1;5=0$3;7$" gives states {2:1, 5:0} and
    /// flags {3, 7}. Entries that are not two integers are skipped, and an empty string leaves both
    /// collections empty.
    /// </summary>
    public void LoadData(string newSerialized)
    {
        string[] datas = newSerialized.Split("$");
        states.Clear();
        interactiveUsedFlags.Clear();
        if (datas.Length > 0)
        {
            string[] statesRaw = datas[0].Split(";");
            foreach (string stateRaw in statesRaw)
            {
                string[] savedState = stateRaw.Split("=");
                if (savedState.Length == 2 && int.TryParse(savedState[0], out int stateId) && int.TryParse(savedState[1], out int state))
                {
                    states.Add(stateId, state);
                }
            }
        }
        if (datas.Length > 1)
        {
            string[] interactivesUsedFlag = datas[1].Split(";");
            foreach (string interactiveUsedFlag in interactivesUsedFlag)
            {
                if (int.TryParse(interactiveUsedFlag, out int flagId) && !interactiveUsedFlags.Contains(flagId))
                {
                    interactiveUsedFlags.Add(flagId);
                }
            }
        }
        serialized = newSerialized;
        needComputeSerialized = false;
    }

    /// <summary>
    /// Writes the states as key=value pairs joined by ';', then '$', then the flag indices joined
    /// by ';', then a closing '$', so empty data gives "$$"; pair order follows the dictionary's
    /// enumeration.
    /// </summary>
    public string GetSerializedData()
    {
        if (needComputeSerialized)
        {
            StringBuilder builder = new StringBuilder();
            bool first;
            first = true;
            foreach (KeyValuePair<int, int> state in states)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    builder.Append(";");
                }
                builder.Append(state.Key);
                builder.Append("=");
                builder.Append(state.Value);
            }
            builder.Append("$");
            first = true;
            foreach (int interactiveUsedFlag in interactiveUsedFlags)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    builder.Append(";");
                }
                builder.Append(interactiveUsedFlag);
            }
            builder.Append("$");
            serialized = builder.ToString();
            needComputeSerialized = false;
        }
        return serialized;
    }

    public void ClearData()
    {
        states.Clear();
        interactiveUsedFlags.Clear();
        needComputeSerialized = true;
    }

}
