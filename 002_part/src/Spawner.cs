/*
 * Plays a deck of cards for one team: delay cards wait in fixed time, and creature cards go to
 * AutoSpawn, which subclasses override. Decks are parsed from space-separated tokens. Event
 * missions split theirs into waves played one after another, and an optional final wave takes over
 * once the mission time runs out. CoMain waits while the state is Stopped and runs the deck while
 * it is Active. SpawnUnit builds a unit from the prefab, sets its team layer and attaches the
 * behaviour for its real type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class Spawner : MonoBehaviour
{
    public enum SpawnerState
    {
        Stopped,
        Starting,
        Active,
    }

    public abstract float XPosUnderShooterFire { get; }

    public UnitTeam Team { get; private set; }

    public SpawnerState State
    {
        get => state;
		protected set => state = value;
	}

    /// <summary>
    /// The wave CoLoop plays. In event missions without a barricade, it moves to the next parsed
    /// wave at each wrap.
    /// </summary>
    protected List<DeckItem> CurrentWave { get; set; }

    protected int CurrentCardIndex { get; private set; }

    [SerializeField]
    private BattleUnit battleUnitPrefab;

    protected BattleUnit BattleUnitPrefab { get => battleUnitPrefab; }

    private SpawnerState state;


    private IEnumerator<List<DeckItem>> currentEventWave;
    private List<List<DeckItem>> eventMissionWaves;

	/// <summary>
	/// Starts with an empty handler so CoLoop can raise it with no subscribers. It is raised each
	/// time CurrentWave wraps to its first card.
	/// </summary>
	public event System.Action WaveRestarting = () => { };

    private List<DeckItem> mainWave;

    private List<DeckItem> finalWave;

    /// <summary>
    /// Stays -1 until set; it is only read when a final wave exists.
    /// </summary>
    private int missionTimeSeconds = -1;

    public bool IsStopped { get { return State == SpawnerState.Stopped; } }

    /// <summary>
    /// While this is true, CoLoop holds at card 0 and keeps resetting its timing base.
    /// </summary>
    public bool FreezeOnFirstCard { get; protected set; }

    public int SecondsFromStartToFinalWave
    {
        get
        {
            if (finalWave == null)
            {
                return int.MaxValue;
            }

            // Example: a mission time of 300 and a final wave "10 5 X 20" give 300 + 15 = 315.
            long result = missionTimeSeconds;

			result += FinalWavePrepareTime;

            // A barricade event's endless mission time stays int.MaxValue.
            return (int)Math.Min(result, int.MaxValue);
        }
    }

	private int FinalWavePrepareTime
	{
		get
		{
			if (finalWave == null)
				return 0;
			int time = 0;
			// Sums only the leading delays, up to the first creature card.
			foreach(DeckItem item in finalWave)
			{
				if (item.Type == DeckItem.ItemType.Delay)
					time += item.DelaySec;
				else
					break;
			}
			return time;
		}
	}

	public static int TeamToDir(UnitTeam team)
	{
		// Right is -1; Left and Neutral are 1.
		return team == UnitTeam.Right ? -1 : 1;
	}

	public static List<List<DeckItem>> ParseDeckForEventMission(string deckString)
    {
        if(String.IsNullOrEmpty(deckString))
        {
            return null;
        }

		List<List<DeckItem>> result = new List<List<DeckItem>>();
        // Each match is a wave body, and the single digit right before '!' is its repeat count.
        // Greedy matching puts the last digit before '!' in group 2, so "X 5 2!" plays wave "X 5"
        // twice and "X 103!" plays "X 10" three times.
        var matches = Regex.Matches( deckString, @"([^!]+)(\d)!");
        
        foreach(Match match in matches)
        {
            var wave = ParseDeckFromString(match.Groups[1].Value);
            var loopAmount = int.Parse(match.Groups[2].Value);
			AddSomeItemsInList(result, wave, loopAmount);
		}

		return result;
	}

	public static List<DeckItem> ParseDeckFromString(string deckString)
	{
		if (String.IsNullOrEmpty(deckString))
		{
			return null;
		}

		var result = new List<DeckItem>();

		// Tokens are split on spaces and carriage returns. "X-3" adds three copies of one card, so
		// "X-2 5 Y" gives X, X, a 5-second delay, then Y.
		var tokens = deckString.Split(new char[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (var token in tokens)
		{
			var split = token.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

			// More than one count part, such as "X-2-3", throws.
			if (split.Count() > 2)
			{
				throw new Exception(string.Format("Invalid config value: {0}", deckString));
			}

			var card = DeckItem.FromString(split[0]);

			if (card == null)
			{
				throw new Exception(string.Format("Invalid token element: {0}", split[0]));
			}

			var count = (split.Count() < 2) ? 1 : int.Parse(split[1]);
			AddSomeItemsInList(result, card, count);
		}

		return result;
	}

	private static void AddSomeItemsInList<T>(List<T> list, T item, int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			list.Add(item);
		}
	}

    protected void Init(UnitTeam team)
    {
        Team = team;
    }

    public void InitWithDeckString(string deckString)
    {
        InitWaves(
            mainWave: deckString,
            missionTimeSeconds: -1,
            finalWave: null
            );
        // A deck set this way has no final wave and waits in Stopped until Restart.
        state = SpawnerState.Stopped;
    }

    protected void InitWaves(string mainWave, int missionTimeSeconds, string finalWave)
    {
		// Event missions without a barricade parse the string as '!'-terminated waves, and their
		// mission time is the sum of every wave's delays. Barricade events take their deck from
		// WeeklyEventManager.BarricadeLevels and get an endless mission time. Other missions use
		// the given deck and time.
		if (GameController.Settings.Mission.IsEvent)
		{
			if (GameController.Settings.Mission.IsEvent && !GameController.Settings.Mission.WithBarricade)
			{
				eventMissionWaves = ParseDeckForEventMission(mainWave);

				currentEventWave = eventMissionWaves.GetEnumerator();
				if (currentEventWave.MoveNext() == false)
					throw new Exception("Empty wave in Event mission!");
				CurrentWave = currentEventWave.Current;

				this.missionTimeSeconds = 0;
				foreach (var wave in eventMissionWaves)
				{
					this.missionTimeSeconds += wave.Where(x => x.Type == DeckItem.ItemType.Delay).Sum(x => x.DelaySec);
				}
			}
			else
			{
				this.mainWave = ParseDeckFromString(WeeklyEventManager.BarricadeLevels.GetWave());
				CurrentWave = this.mainWave;
				this.missionTimeSeconds = int.MaxValue;
			}
		}
		else
		{
			this.mainWave = ParseDeckFromString(mainWave);
			CurrentWave = this.mainWave;
			this.missionTimeSeconds = missionTimeSeconds;
		}
        this.finalWave = ParseDeckFromString(finalWave);
    }

    protected IEnumerator CoMain()
    {
        while (true)
        {
            while (state == SpawnerState.Stopped)
            {
                yield return WaitFor.FixedUpdate;
            }

            state = SpawnerState.Active;

            bool hasFinalWave = finalWave != null && finalWave.Count > 0;

            float finalWaveStartTime = float.PositiveInfinity;

            if (hasFinalWave)
            {
                // Measured from the moment the state turns Active: Active at fixed time 20 with
                // 300 mission seconds switches at 320.
                finalWaveStartTime = Time.fixedTime + missionTimeSeconds;
            }

            IEnumerator coiter = CoLoop();

            while (true)
            {
                if (hasFinalWave)
                {
                    // Checked before every step of CoLoop. Once it is due, CoLoop is dropped
                    // mid-wave and the final wave runs to its end.
                    if (Time.fixedTime >= finalWaveStartTime)
                    {
                        coiter = CoFinalWave();
                        while (coiter.MoveNext())
                        {
                            yield return coiter.Current;
                        }
                        break;
                    }
                }

                if (coiter.MoveNext())
                {
                    yield return coiter.Current;
                }
                else
                {
                    break;
                }
            }

			// Barricade events skip Stop, and so does a Restart that ended the loop. If the state is
			// still not Stopped, the outer loop starts the wave again at once.
			if (state != SpawnerState.Starting && (!GameController.Settings.Mission.IsEvent || !GameController.Settings.Mission.WithBarricade))
			{
				Stop();
			}

		}
    }

	private IEnumerator CoLoop()
	{
		// Delays chain from prevEndTime, not from when each wait starts, so a step's lag does not
		// add up: delays of 5 and 3 begun at time 10 end at 15 and 18.
		CurrentCardIndex = 0;
		float prevEndTime = Time.fixedTime;
		while (state == SpawnerState.Active)
		{
			// Holding here also moves prevEndTime forward, so the first delay after the freeze
			// lifts is counted from that moment.
			if (CurrentCardIndex == 0 && FreezeOnFirstCard)
			{
				yield return WaitFor.FixedUpdate;
				prevEndTime = Time.fixedTime;
			}
			else
			{
				DeckItem currentCard = CurrentWave[CurrentCardIndex];

				if (currentCard.Type == DeckItem.ItemType.Delay)
				{
					int delaySec = currentCard.DelaySec;

					ActionOnDelay();

					float endTime = prevEndTime + delaySec;
					while (state == SpawnerState.Active && Time.fixedTime < endTime)
					{
						yield return WaitFor.FixedUpdate;
					}
					if (state != SpawnerState.Active)
					{
						yield break;
					}
					prevEndTime = endTime;
				}
				else
				{
					// Consecutive creature cards spawn in the same fixed step; only delay and
					// freeze waits yield.
					AutoSpawn(currentCard.CreatureType);
				}
				CurrentCardIndex++;
				if (CurrentCardIndex >= CurrentWave.Count)
				{
					CurrentCardIndex = 0;
					// Handlers run before the next card. BanditSpawner's handler sets
					// FreezeOnFirstCard here, so it holds at card 0.
					WaveRestarting();
					if (GameController.Settings.Mission.IsEvent && !GameController.Settings.Mission.WithBarricade)
					{
						// With no waves left, the last wave repeats.
						if (currentEventWave.MoveNext())
						{
							CurrentWave = currentEventWave.Current;
						}
					}
				}
			}
		}
	}

	public int GetCurrentWaveSpawnTime ()
	{
		if (CurrentWave == null)
			return 0;
		// The sum of delay seconds in the current wave: "X 5 Y 10" gives 15. It is 0 when no wave
		// is set.
		return CurrentWave.Sum(c => (c.Type == DeckItem.ItemType.Delay) ? c.DelaySec : 0);
	}

    private IEnumerator CoFinalWave()
    {
        if (state != SpawnerState.Active)
        {
            yield break;
        }

        // Final-wave delays chain from the time the final wave starts, like CoLoop's, but
        // FreezeOnFirstCard and ActionOnDelay do not apply.
        float prevEndTime = Time.fixedTime;

        int cardIndex = 0;

        while (state == SpawnerState.Active)
        {
            DeckItem currentCard = finalWave[cardIndex];

            if (currentCard.Type == DeckItem.ItemType.Delay)
            {
                int delaySec = currentCard.DelaySec;

                float endTime = prevEndTime + delaySec;
                while (state == SpawnerState.Active && Time.fixedTime < endTime)
                {
                    yield return WaitFor.FixedUpdate;
                }
                if (state != SpawnerState.Active)
                {
                    break;
                }
                prevEndTime = endTime;
            }
            else
            {
                AutoSpawn(currentCard.CreatureType, true);
            }

            cardIndex++;
            if (cardIndex >= finalWave.Count)
            {
				// Event missions loop the final wave for as long as the state stays Active; other
				// missions end after its last card.
				if (GameController.Settings.Mission.IsEvent)
				{
					cardIndex = 0;
				}
				else
				{
					break;
				}
            }
        }
    }

    public virtual void ActionOnDelay() { }

    public virtual void AutoSpawn(CreatureTemplate.CreatureType type, bool fromFinalWave = false) { }

    public virtual void Restart()
    {
        // Starting only signals CoMain, which turns it into Active when it begins the deck.
        state = SpawnerState.Starting;
    }

    public virtual void Stop()
    {
        state = SpawnerState.Stopped;
    }

	public static void SetLayerByTeam(UnitTeam team, GameObject obj)
	{
		int layer;
		if (team == UnitTeam.Left)
		{
			layer = Layers.LayerLeftTeamVictim;
		}
		else if (team == UnitTeam.Right)
		{
			layer = Layers.LayerRightTeamVictim;
		}
		else
		{
			layer = Layers.LayerNeutralVictim;
		}

		obj.layer = layer;
	}

    public CommonUnitBehaviour SpawnUnit(CreatureTemplate.CreatureType visualType, float startXPos,
		float posZ, int spawnLookDirectionX, Color overrideColor, CommonUnitBehaviour.ResurrectType resurrectType = CommonUnitBehaviour.ResurrectType.None,
        int resurrectCounter = 0, bool fromStartWave = false, bool fromFinalWave = false, UnitRandomizer.Bonus bonus = UnitRandomizer.Bonus.None)
    {
        var battleUnit = Instantiate(battleUnitPrefab);
        // If the prefab's Init fails, no behaviour is added and null is returned.
        if (!battleUnit.Init(visualType, overrideColor))
        {
            return null;
        }

        var realType = UnitsManager.GetRealType(visualType);

        var team = Team;

        // Final-wave units join the Neutral team when the mission's main wave has bandits.
        if (fromFinalWave && GameController.Settings.Mission.MainWaveHasBandits)
        {
            team = UnitTeam.Neutral;
        }
            
        SetLayerByTeam(team, battleUnit.gameObject);

        battleUnit.transform.position = new Vector3(startXPos, 0f, posZ);
        Type type;
        
        // The behaviour type comes from the real type, while Init above used the visual type. A
        // type not derived from CommonBehaviour, or no type at all, throws.
        if (CreatureTemplate.TryGetBehaviourType(out type, realType))
        {
            Type commonType = typeof(CommonBehaviour);
            if (!commonType.IsAssignableFrom(type))
            {
                string message = string.Format("Invalid type of behaviour. Expect: {0}; Real: {1}", commonType, type);
                throw new System.InvalidOperationException(message);
            }

            // FindsTargetsEverywhere is set only for human persons in PvP mode.
            var info = new SpawnInfo()
            {
                Team = team,
                BattleUnit = battleUnit,
                RealType = realType,
                ResurrectType = resurrectType,
                VisualType = visualType,
                SpawnLookDirectionX = spawnLookDirectionX,
                ResurrectCounter = resurrectCounter,
                Bonus = bonus,
                FromStartWave = fromStartWave,
                FromFinalWave = fromFinalWave,
                FindsTargetsEverywhere = GameController.Settings.Mode == GameController.Mode.PvP && UnitsManager.IsHumanPerson(realType)
            };

            // The component is added as the found type and cast to CommonUnitBehaviour.
            // SpawnerInitialization runs before BattleUnit.BehaviourAdded.
            var res = (CommonUnitBehaviour)battleUnit.gameObject.AddComponent(type) ;
            res.SpawnerInitialization(info);
            battleUnit.BehaviourAdded();
            return res;

        }

        throw new System.InvalidOperationException("Failed to get behaviour type for: " + realType.ToString());
    }

    public class SpawnInfo
    {
        public UnitTeam Team { get; set; }

        public BattleUnit BattleUnit { get; set; }

        public CreatureTemplate.CreatureType RealType { get; set; }

        public CommonUnitBehaviour.ResurrectType ResurrectType { get; set; }

        public CreatureTemplate.CreatureType VisualType { get; set; }

        public UnitRandomizer.Bonus Bonus { get; set; }

        public int SpawnLookDirectionX { get; set; }

        public int ResurrectCounter { get; set; }

        public bool FromStartWave { get; set; }

        public bool FromFinalWave { get; set; }

        public bool FindsTargetsEverywhere { get; set; }

    }    
}
