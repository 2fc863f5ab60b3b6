using UnityEngine;

public class MolotovSpawner : MonoBehaviour
{
    /// <summary>
    /// The object is only a placement marker: it triggers the explosion once at its position and
    /// removes itself.
    /// </summary>
    private void Start()
    {
        GameController.Instance.AoeTemplates.Spawn(Aoe.Template.MolotovExplosion, transform.position);
        Destroy(gameObject);
    }
}
