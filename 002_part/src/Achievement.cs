public enum Achievement
{
    Win3Stars,
    UseXRay,
    OpenMilitaryPack
}
