using UnityEngine;

// ReSharper disable once CheckNamespace
public class Aoe
{
    /// <summary>
    /// Template keys. Each needs one hardcoded loader in AoeStorage_Templates, because Spawn looks
    /// templates up by this key.
    /// </summary>
    public enum Template
    {
        None,
        RedBarrelExplosion,
        MolotovExplosion,
        SmallFireExplosion,
        NecromancerZone,
        FirefighterExplosion,
        SimpleDust,
        Freeze,
        GrenaderGrenadeExplosion,
        RedBarrelExplosionZeroLvl,
    }

    /// <summary>
    /// Per-template settings, stored in AoeOptions keyed by this enum.
    /// </summary>
    public enum TemplateOption
    {
        None,
        /**Индивизуальный размер области AoE */
        HalfSize,
        /**Индивидуальное время жизни в секундах */
        LifeTime,
        /**Индивидуальный интервал обновления целей */
        TargetsUpdateDelay,
        /**Используется ли список юнитов? */
        TrackingUnits,
        /**Длительность отображения эффекта */
        VisualLifeTime,
        /**Длительность fadeout */
        VisualFadeTime,
    }

    /// <summary>
    /// Effect keys. AoeStorage_Effects throws for a key it has no entry for, so every key a
    /// template lists needs a hardcoded or prefab entry.
    /// </summary>
    public enum Effect 
    {
        None,
        /**Поджигает юнитов, количество поджогов зависит от эффекта */
        Igniter_RedBarrel,
        /**Визуализация AoE огонь средний */
        Visual_FireZoneMedium,
        /**Визуализация AoE огонь малый */
        Visual_FireZoneSmall,
        /**Поджигает юнитов, количество поджогов зависит от эффекта */
        Igniter_Molotov,
        /**Наносит урон однократно */
        DamageOnce_RedBarrel,
        /**Наносит урон однократно */
        DamageOnce_SmallExplosion,
        /**Поджигает юнитов, количество поджогов зависит от эффекта */
        Igniter_SmallExplosion,
        /**Визуализация AoE взрыв */
        Visual_DustExplosion,
        /**Визуализация AoE взрыв дорожки */
        Visual_RoadCrack,
        /**Визуализация AoE взрыв маленький анимацией Particle System */
        Visual_SmallExplosionAnimation,
        /**Для некроманта */
        Spawner_Necromancer,
        /**Наносит урон однократно */
        DamageOnce_FirefighterExplosion,
        /**Наносит урон юнитам в зоне при обновлении целей, добавляет зону в трэкинг */
        ZoneFireDamage_Molotov,
        /**Наносит урон юнитам в зоне при обновлении целей, добавляет зону в трэкинг */
        ZoneFireDamage_RedBarrel,
        /**Наносит урон юнитам в зоне при обновлении целей, добавляет зону в трэкинг */
        ZoneFireDamage_SmallExplosion,
        /**Визуализация AoE дорога в снегу */
        Visual_SnowRoad,
        /**Замораживает юнитов*/
        Freeze_Nitrogen,
        /**Визуализация AoE снег*/
        Visual_Snow,
        /**Наносит урон однократно */
        DamageOnce_GrenaderGrenade,
        /**Наносит урон однократно */
        DamageOnce_RedBarrelZeroLvl,
        /**Поджигает юнитов, количество поджогов зависит от эффекта */
        Igniter_RedBarrelZeroLvl,
        /**Наносит урон юнитам в зоне при обновлении целей, добавляет зону в трэкинг */
        ZoneFireDamage_RedBarrelZeroLvl,
    }

    /// <summary>
    /// Events raised on an AoE. Of the effects shown, only the spawner reacts, and only to Spawn.
    /// </summary>
    public enum Event
    {
        None,
        Spawn,
    }

    /// <summary>
    /// Per-effect settings. Each effect reads only the ones it needs and falls back to its own
    /// default when one is unset.
    /// </summary>
    public enum EffectOption
    {
        None,
        /**Сколько будет нанесено ед. урона юнитам */
        Damage,
        /**Интервал в секундах за который будет нанесен урон */
        Interval,
        /**Тип урона, который наносит эффект */
        DamageType,
        /**Массив UnitType исключений для эффекта */
        IgnoringTypes,
        /**CreatureType для спавнера */
        Creature,
        /**Количество заспавненных юнитов за эффект */
        Count,
    }
}
