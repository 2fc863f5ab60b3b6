using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit AoeStorage_Templates.cs, which comes with the area
/// effects' issue. Only the spawn MolotovSpawner calls; no area effect is placed until that file
/// builds. Delete this file then.
/// </summary>
public class AoeStorage_Templates : MonoBehaviour
{
    public void Spawn(Aoe.Template template, Vector3 xyz)
    {
        Debug.Log("AoE " + template + " at " + xyz + " (area effects come with their issue)");
    }
}
