/*
 * When the Spawn event is raised, spawns Count units of the Creature option at random road points
 * inside the AoE. Every other event is ignored.
 */
using System;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

public class AoeEffect_spawner : AoeEffectEvents
{
    protected override void OnEventRaised(AoeObject aoe, Aoe.Event eventType)
    {
        if (eventType != Aoe.Event.Spawn)
        {
            return;
        }

        CreatureType creature;
        Options.TryGetOption(Aoe.EffectOption.Creature, out creature, CreatureType.None);
        int count;
        Options.TryGetOption(Aoe.EffectOption.Count, out count, 0);
        Vector2 halfSize;
        aoe.Template.Options.TryGetOption(Aoe.TemplateOption.HalfSize, out halfSize, Vector2.zero);
        for (int i = 0; i < count; i++)
        {
            // Each position is drawn at random within Left..Right and Front..Back. With Count at
            // its default of 0, nothing spawns.
            float xPos = UnityEngine.Random.Range(aoe.Left, aoe.Right);
            float zPos = UnityEngine.Random.Range(aoe.Front, aoe.Back);
            GameController.Instance.ZombieSpawner.SpawnUnitOnRoad(creature, xPos, zPos);
        }
    }
}
