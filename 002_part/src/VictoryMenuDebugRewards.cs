/*
 * Collects debug reward lines in a static string that persists between instances. Each instance
 * shows the text gathered up to its Awake, and Instance points to the live one.
 */
using UnityEngine;

public class VictoryMenuDebugRewards : MonoBehaviour
{
    public static VictoryMenuDebugRewards Instance {get; private set;}
    public TextV2 DebugText {get{ return debugText;}} 

    [SerializeField] private TextV2 debugText;

    private static string textToLog;

    private void Awake()
    {
        Instance = this;
        debugText.text = textToLog;
    }
    
    private void OnDestroy()
    {
        Instance = null;
    }

    public static void Clear()
    {
        textToLog = string.Empty;
    }
    
    public static void Log(string text)
    {
        textToLog += text + System.Environment.NewLine;
    }
}
