using UnityEngine;

/// <summary>
/// The blast a lightning strike ends with: after the pause it hits the striking unit's enemies in
/// its area (the unit's AoeRadius along the road, AoeHalfRadiusZ across) with the unit's melee
/// damage, then goes.
/// </summary>
public class DamageExplosion : MonoBehaviour
{
    private CommonUnitBehaviour source;
    private float explodeAt;

    public void InitLightingExplosion(CommonUnitBehaviour sourceUnit, float pause)
    {
        source = sourceUnit;
        explodeAt = Time.time + pause;
    }

    private void Update()
    {
        if (source == null || Time.time < explodeAt)
        {
            return;
        }
        CreatureTemplate template = source.Creature.Template;
        Vector3 centre = transform.position;
        foreach (ICommonBehaviour unit in new System.Collections.Generic.List<ICommonBehaviour>(GameController.Instance.UnitRegister.Units))
        {
            if (unit.Team != source.Team && !unit.IsDead && Mathf.Abs(unit.XYZ.x - centre.x) <= template.AoeRadius && Mathf.Abs(unit.XYZ.z - centre.z) <= template.AoeHalfRadiusZ)
            {
                AttackManager.DoAttack(source, unit, source.Creature.MeleeDamage.Value, DamageType.Explosion, unit.XYZ.x > centre.x ? 1 : -1);
            }
        }
        source = null;
        Destroy(gameObject);
    }
}
