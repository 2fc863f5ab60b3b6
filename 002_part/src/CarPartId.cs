public enum CarPartId
{
    None
}
