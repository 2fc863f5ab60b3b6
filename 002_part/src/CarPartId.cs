/// <summary>
/// Car part ids, matched by name to the suffix of carPart_ keys.
/// </summary>
public enum CarPartId
{
    None,
    WindowBars,
    ExhaustPipe
}
