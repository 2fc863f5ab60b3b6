/*
 * Freezes each unit in the AoE on the first target update. The freeze strength is the Freeze
 * upgrade value of the creature type given to the constructor. If this freezes three or more
 * zombies at once, an achievement is posted.
 */
using CreatureType = CreatureTemplate.CreatureType;

public class AoeEffect_freeze : AoeEffectEvents
{
    private CreatureType creatureType;
    public AoeEffect_freeze(CreatureType creatureType)
    {
        this.creatureType = creatureType;
    }

    protected override void OnTargetsUpdated(AoeObject aoe, bool firstTime)
    {
        base.OnTargetsUpdated(aoe, firstTime);
        if (!firstTime)
        {
            return;
        }

        int frozenZombies = 0;

        foreach (ICommonBehaviour target in aoe.TargetsInArea)
        {

            FreezeManager.FreezeResult result = GameController.Instance.FreezeManager.AddZoneFreeze(target,
                BattleItemUpgradeManager.Instance.GetParameterValue(creatureType,
                    BattleItemUpgradeManager.UpgradeType.Freeze));
            if (result == FreezeManager.FreezeResult.Frozen && UnitsManager.IsZombie(target.CreatureType))
            {
                frozenZombies++;
            }
        }

        // Only results equal to Frozen on zombie types are counted. For example, two zombies
        // Frozen plus one other result gives 2, so nothing is posted.
        if (frozenZombies >= 3)
        {
            AchievementService.Instance.Post(Achievement.Freeze3Zombies);
        }
    }

}
