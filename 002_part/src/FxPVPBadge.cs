/*
 * Fills a PvP badge with a team icon and the unit's level for the given creature type.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FxPVPBadge : MonoBehaviour {

    [SerializeField] private Image icon;
    [SerializeField] private TextV2 level;
    [SerializeField] private SpriteHolder icons;
    [SerializeField] private CanvasGroup commonGroup;
        
    public void Init(CreatureTemplate.CreatureType creatureType, UnitTeam team)
    {
        commonGroup.alpha = 1f;

        // The sprite key is "PVP_" plus the team name, e.g. "PVP_Left".
        icon.sprite = icons.GetSprite("PVP_" + team);
        
        int currentLevel = 0;
        
        if (team == UnitTeam.Left)
        {
            // Left-team units show their own upgrade rank; others show the level from the current
            // enemy's deck.
            currentLevel = UnitUpgradeManager.Instance.GetRecord(creatureType).CurrentRank;
        }
        else
        {
            var deck = GameController.Settings.PVPSettings.CurrentEnemy.Deck;

            // First throws InvalidOperationException if the deck has no entry for this creature
            // type.
            currentLevel = deck.First(x => x.CreatureType == creatureType).UnitLevel;
        }
        
        level.text = currentLevel.ToString();
    }

}
