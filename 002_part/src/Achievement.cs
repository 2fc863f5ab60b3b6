public enum Achievement
{
    Win3Stars,
    OpenMilitaryPack
}
