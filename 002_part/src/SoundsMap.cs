/*
 * Plays map and menu sounds such as crafting, quests, mission start and PVP by passing each clip
 * to the manager's TryPlayOn, whose callback receives SoundsCommon and plays on its GUI or loot
 * source. This component has no sources of its own, so all its sounds share those two with other
 * UI sounds.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class SoundsMap : MonoBehaviour
{
    [SerializeField] AudioClip soundChestFall;
    [SerializeField] AudioClip soundCraft;
    [SerializeField] AudioClip soundEnterMap;
    [SerializeField] AudioClip soundNewQuest;
    [SerializeField] AudioClip soundRankMenuOpen;
    [SerializeField] AudioClip soundStartMission;
    [SerializeField] AudioClip soundStartMissionNoFuel;
    [SerializeField] AudioClip soundUpgrade;
    [SerializeField] AudioClip soundWarningMessage;
    [SerializeField] AudioClip soundBells;
    [SerializeField] AudioClip soundPVPStartButton;
    [SerializeField] AudioClip soundPVPNextLeague;

    SoundManager Manager { get { return SoundManager.Instance; } }

    public void XmasBells()
    {
        // Loops the bells until StopXmasBells stops them.
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundBells, true));
    }
    public void StopXmasBells()
    {
        // Stops SoundsCommon's whole GUI source, so any other clip playing on it at that moment is
        // cut off along with the bells.
        Manager.TryPlayOn<SoundsCommon>(m => Manager.StopPlaying(m.SourceGuiAddit));
    }
    public void PlayChestFall()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundChestFall));
    }
    public void Craft()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundCraft));
    }
    public void EnterTheMap()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundEnterMap));
    }
    public void NewQuest()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundNewQuest));
    }
    public void GainRankOrUnit()
    {
        // Rank or unit gains, fuel-less mission starts and league promotions use the loot source
        // instead of the GUI one.
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceLoot, soundRankMenuOpen));
    }
    public void StartMission()
    {
        // Having fuel decides both clip and source: this method plays on the GUI source, while
        // StartMissionWithoutFuel plays on the loot source.
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundStartMission));
    }
    public void StartMissionWithoutFuel()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceLoot, soundStartMissionNoFuel));
    }
    public void Upgrade()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundUpgrade));
    }
    public void PlayWarning()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundWarningMessage));
    }
    public void PVPStartButton()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundPVPStartButton));
    }
    public void PVPNextLeague()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceLoot, soundPVPNextLeague));
    }
}
