using UnityEngine;

public class MolotovSpawner : MonoBehaviour
{
    /// <summary>
    /// The molotov's fire; the red barrel's and the nitrogen's prefabs name their own template.
    /// </summary>
    [SerializeField] private Aoe.Template template = Aoe.Template.MolotovExplosion;

    /// <summary>
    /// The object is only a placement marker: it triggers the explosion once at its position and
    /// removes itself.
    /// </summary>
    private void Start()
    {
        GameController.Instance.AoeTemplates.Spawn(template, transform.position);
        Destroy(gameObject);
    }
}
