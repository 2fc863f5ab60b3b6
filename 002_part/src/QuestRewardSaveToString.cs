/*
 * Writes currencies, then items, random items and packs, with enum names lowercased, which Parse
 * reads back because it parses enums ignoring case; coins 100 plus two of item "a" gives "coins
 * 100, item a 2".
 */
using System.Collections.Generic;

/// <summary>
/// The string form of a reward, as QuestReward.Parse reads it.
/// </summary>
public static class QuestRewardSaveToString
{
    public static string SaveToString(QuestReward reward)
    {
        var entries = new List<string>();
        foreach (var currency in reward.Currencies)
        {
            entries.Add(currency.Key.ToString().ToLowerInvariant() + " " + currency.Value);
        }
        foreach (var item in reward.Items)
        {
            entries.Add("item " + item.Key.Id + " " + item.Value);
        }
        foreach (var element in reward.RandomItems)
        {
            entries.Add("random " + element.ItemCategory.ToString().ToLowerInvariant() + " " + element.Count);
        }
        foreach (var pack in reward.Packs)
        {
            entries.Add("pack " + pack.Key.ToString().ToLowerInvariant() + " " + pack.Value);
        }
        // Parse splits on commas and drops empty words, so the space after each comma is harmless;
        // a reward with none of these entries gives an empty string.
        return string.Join(", ", entries);
    }
}
