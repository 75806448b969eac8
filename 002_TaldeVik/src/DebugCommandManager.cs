/*
 * Keeps a single persistent instance that holds a set of boolean debug flags. Awake claims the
 * static Instance, moves the object to the scene root so DontDestroyOnLoad takes effect, and then
 * resets the flags through LoadCommands. Any later copy destroys itself at once. ParseCommand,
 * KillLeadingSpaces and ProcessCommand reduce a text line to its first word and use reflection to
 * set the flag field with that exact name to true.
 */
using System.Reflection;
using UnityEngine;

public class DebugCommandManager : MonoBehaviour
{
    [System.Serializable]
    public class DebugCommands
    {
        public bool calibrationMode;
        public bool allGamesActive;
        public bool localVideoOnly;
        public bool localImageOnly;
        public bool cardboardSingleEye;
        public bool bypassAuth;
        public bool displayPerfMetrics;
        public bool realtimeUpdate;
    }

    [SerializeField]
    private DebugCommands _debugCommands;

    public DebugCommands debugCommands
    {
        get { return _debugCommands; }
    }

    [SerializeField]
    private string fileName = "DebugCommands.txt";

    public static DebugCommandManager Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // DontDestroyOnLoad only applies to root objects, so the object is detached from its
            // parent first.
            transform.SetParent(null);
            GameObject.DontDestroyOnLoad(gameObject);
            LoadCommands();
        }
        else
        {
            GameObject.DestroyImmediate(gameObject);
        }
    }

    void LoadCommands()
    {
        // Replaces any flag values serialized in the Inspector with a new instance in which every
        // flag is false.
        _debugCommands = new DebugCommands();
    }

    /// <summary>
    /// Searches for the first empty space. Returns the first set of characters before that.
    /// </summary>
    string ParseCommand(string line)
    {
        string command = string.Empty;
        line = KillLeadingSpaces(line);

        // For example, "  calibrationMode on" loses its leading spaces and is cut at the first
        // space, giving "calibrationMode". A line with no space is returned whole.
        int spaceIndex = line.IndexOf(' ');
        if (spaceIndex != -1)
        {
            command = line.Substring(0, spaceIndex);
        }
        else
        {
            command = line;
        }
        return command;
    }

    /// <summary>
    /// Only the ' ' character counts as leading whitespace; tabs are kept. An empty line, or one
    /// made only of spaces, returns an empty string.
    /// </summary>
    string KillLeadingSpaces(string line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == ' ')
            {
                continue;
            }
            else
            {
                return line.Substring(i);
            }
        }
        return string.Empty;
    }

    void ProcessCommand(string command)
    {
        // GetField matches public fields by exact, case-sensitive name. Unknown words are ignored,
        // and this path can only set flags to true, never back to false.
        FieldInfo field = typeof(DebugCommands).GetField(command);
        if (field != null)
        {
            field.SetValue(_debugCommands, true);
        }
    }
}
