/*
 * Spawns one creature type on the road at a fixed interval, from a config string of the form
 * "creature delay". Init parses the string and starts the repeating coroutine. A malformed string
 * throws InvalidOperationException from Parse, so no coroutine starts.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class SkeletonSpawner : MonoBehaviour
{
    private float delayBetweenSpawn;
    private CreatureTemplate.CreatureType creature;

    private bool parseSuccess;

    public void Init(string info)
    {
        Parse(info);
        if (parseSuccess)
        {
            StartCoroutine(CoMain());
        }
    }

    private void Parse(string info)
    {
        parseSuccess = false;

        // Exactly two space-separated tokens are allowed: "X 2.5" spawns X every 2.5 seconds.
        var split = info.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (split.Length != 2)
        {
            throw new InvalidOperationException("Incorrect length of spawner info from config: " + info);
        }

        var creatureName = split[0];
        var delayText = split[1];

        if (!CreatureTemplate.ParseUnit(creatureName, out creature))
        {
            var message = string.Format("Can not parse {0} as creature", creatureName);
            throw new InvalidOperationException(message);
        }

        // The config writes the delay with a dot, whatever the device's culture.
        if (!float.TryParse(delayText, NumberStyles.Float, CultureInfo.InvariantCulture, out delayBetweenSpawn))
        {
            var message = string.Format("Failed to parse {0} as spawner delay time. Info: {1}", delayText, info);
            throw new InvalidOperationException(message);
        }

        parseSuccess = true;
    }

    IEnumerator CoMain()
    {
        while (true)
        {
            // Each wait starts from the fixed time at which the previous spawn ran. The spawn goes
            // through the game's ZombieSpawner, not through this object.
            float endTime = Time.fixedTime + delayBetweenSpawn;
            while (Time.fixedTime < endTime)
            {
                yield return WaitFor.FixedUpdate;
            }
            GameController.Instance.ZombieSpawner.SpawnFromRoad(creature);
        }
    }
}
