/*
 * Runs a van that can be kicked open during a battle. If it was not opened before, it shakes after
 * random pauses and accepts kicks. The second kick sets it ready to open and flags an extra
 * reward. When the animation handler raises its event, the mission's extra zombies spawn first,
 * then its reward items drop as loot. Each spawn is 0.1 s apart at random spots near the van.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



public class Van : MonoBehaviour
{
    /// <summary>
    /// Extra spawns land within 25 units left or right of the van's x.
    /// </summary>
    private const float ExtraSpawnRadiusX = 25f;

    private const float ExtraSpawnMinZ = 65f;

    /// <summary>
    /// Idle pauses between shakes are drawn from 10 s to 3 minutes.
    /// </summary>
    private const float MinPauseTime = 10f;

    private const float MaxPauseTime = 3 * 60f;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private ZombieSpawner extraZombiesSpawner;

    [SerializeField]
    private AnimationEventHandler handler;

    [SerializeField]
    private SpriteRenderer carcassRend;

    [SerializeField]
    private Sprite openedDoorsSprite;

    [SerializeField]
    private Button vanButton;

    private MissionInfo info;

    private List<DeckItem> extraZombies = new List<DeckItem>();

    /// <summary>
    /// Counts accepted kicks. The van opens on the second kick, and DoShake stops once it reaches
    /// 2.
    /// </summary>
    private int touches;

    public void Init(bool isOpenedBefore, MissionInfo info)
    {
        this.info = info;

        // An already opened van shows the open-door sprite with its animator off. No click
        // listener or shake is started, so it can't spawn extras again.
        if (isOpenedBefore)
        {
            animator.enabled = false;
            carcassRend.sprite = openedDoorsSprite;
        }
        else
        {
            vanButton.onClick.AddListener(OnVanDoorsClicked);
            StartCoroutine(DoShake());
        }
    }

    private void Awake()
    {
        // The callback set here is cleared in OnDestroy.
        handler.AnimationEvent = OnAnimationEnded;
    }

    private bool IsClipEnded()
    {
        // True once the current layer-0 clip has played through at least once.
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
    }

    private void OnVanDoorsClicked()
    {
        // Kicks are ignored while a clip is still playing or while tutorial stripes are shown.
        if (IsClipEnded() && !TutorialManager.IsStripesAreShown)
        {
            touches++;

            SoundManager.Instance.TryPlayOn<SoundsBattle>((SoundsBattle m) =>
            {
                m.PlayVanKick();
            });

            // After the second kick, the listeners are removed so later clicks do nothing.
            if (touches == 2)
            {
                animator.SetBool("isReadyToOpen", true);
                vanButton.onClick.RemoveAllListeners();
                ExtraCarsManager.Instance.SetNeedExtraReward();
            }

            animator.Play("Touch", 0, 0.0001f);
        }
    }

    private void OnAnimationEnded()
    {
        StartCoroutine(ExtraSpawn());
    }

    private IEnumerator DoShake()
    {
        // Waits are measured in fixed time, so they run at physics steps rather than render
        // frames.
        float waitTime = UnityEngine.Random.Range(MinPauseTime, MaxPauseTime);
        while (true)
        {
            float endTime = Time.fixedTime + waitTime;
            while (Time.fixedTime < endTime)
            {
                yield return WaitFor.FixedUpdate;
            }

            // Shaking stops once the van has been kicked twice.
            if (touches >= 2)
            {
                yield break;
            }

            animator.Play("Touch_Cycle", 0, 0.0001f);

            SoundManager.Instance.TryPlayOn<SoundsBattle>((SoundsBattle m) =>
            {
                m.PlayVanKick();
            });

            // The loop waits at least one fixed step before checking, so the clip that just
            // started is the one tested.
            do
            {
                yield return WaitFor.FixedUpdate;
            }
            while (!IsClipEnded());

            waitTime = UnityEngine.Random.Range(MinPauseTime, MaxPauseTime);
        }
    }

    private IEnumerator ExtraSpawn()
    {
        // Runs the zombie routine to the end before starting the item routine, passing on each
        // value they yield.
        IEnumerator e = SpawnExtraZombies();
        while (e.MoveNext())
        {
            yield return e.Current;
        }

        e = SpawnExtraItems();
        while (e.MoveNext())
        {
            yield return e.Current;
        }
    }

    private Vector3 GetRandomExtraPosition()
    {
        // z is drawn from 65 to 92, no matter where the van stands.
        return new Vector3(UnityEngine.Random.Range(transform.position.x - ExtraSpawnRadiusX, transform.position.x + ExtraSpawnRadiusX), 0f, UnityEngine.Random.Range(ExtraSpawnMinZ, 92f));
    }

    private IEnumerator SpawnExtraZombies()
    {
        // With no extra wave string, no zombies spawn, but the items still drop.
        if (string.IsNullOrEmpty(info.ExtraCarInfo.ExtraWave))
        {
            yield break;
        }

        // The extra zombies belong to the Right team.
        extraZombiesSpawner.InitZombieSpawner(UnitTeam.Right, null, false);
        extraZombies = Spawner.ParseDeckFromString(info.ExtraCarInfo.ExtraWave);

        foreach (DeckItem extraZombie in extraZombies)
        {
            Vector3 pos = GetRandomExtraPosition();

            extraZombiesSpawner.SpawnUnit(extraZombie.CreatureType, pos.x, pos.z, 1, Colors.DefaultUnitColor, CommonUnitBehaviour.ResurrectType.None, 0, false, false, UnitRandomizer.Bonus.None);

            float endTime = Time.fixedTime + 0.1f;
            while (Time.fixedTime < endTime)
            {
                yield return WaitFor.FixedUpdate;
            }
        }
    }

    private IEnumerator SpawnExtraItems()
    {
        QuestReward reward = QuestReward.Parse(info.ExtraCarInfo.ExtraReward, null);

        // Collectable items come first, then car parts. Both are boxed to object so SpawnItem can
        // take either kind.
        IEnumerable<object> items = 
            reward.ItemsList.Select((CollectableItem i) => (object)i).Concat(reward.CarPartsList.Select((CarPartId p) => (object)p));

        foreach (object item in items)
        {
            SpawnItem(item);

            float endTime = Time.fixedTime + 0.1f;
            while (Time.fixedTime < endTime)
            {
                yield return WaitFor.FixedUpdate;
            }
        }
    }

    private void SpawnItem(object key)
    {
        Vector3 pos = this.GetRandomExtraPosition();
        FxLootItem item = Instantiate(GameController.Instance.BattleEffects.FxLootItem);
        item.Init(key, 1, 1.5f, false);
        item.transform.position = pos;
    }

    private void OnDestroy()
    {
        this.handler.AnimationEvent = null;
    }
}
