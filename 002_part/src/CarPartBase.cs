/*
 * Base car part component. Init stores the owned-part record and, only when a GameController
 * instance exists, gives the part health equal to its shield. Attacked subtracts damage. When
 * health empties, the part spawns an explosion, raises Died and destroys its object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class CarPartBase : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so Died can be raised without a null check.
    /// </summary>
    public event Action<CarPartBase> Died = _ => { };

    [SerializeField]
    private CarPartId id;

    [SerializeField]
    private CarLayer.LayerType layer = CarLayer.LayerType.Middle;

    [SerializeField]
    private List<CarPartSmoke> smokes;
    
    private static readonly Vector3 DefaultPartSize = new Vector3(36, 33, 0);

    public CarPartId Id => id;

    public CarLayer.LayerType Layer => layer;
    
    public CarPartCategory Category => CarPartsManager.GetCategory(id);

    public OwnedPart OwnedPart { get; private set; }

    public HealthPoints HP { get; set; }

    public List<CarPartSmoke> Smokes => smokes;

    public void Init(OwnedPart ownedPart)
    {
        OwnedPart = ownedPart;
        if (GameController.Instance != null)
        {
            InitInBattle();
        }
    }

    private void InitInBattle()
    {
        CarPartsManager.CarPartInfo info = OwnedPart.Info;

        // Missing info or a zero shield leaves HP null, and Attacked then ignores all damage.
        if (info != null && info.Shield != 0)
        {
            HP = new HealthPoints(info.Shield, 0);
        }
    }

    /// <returns>Is dead</returns>
    public bool Attacked(int damage)
    {
        // Health that is already empty also returns false, so a dead part does not die again.
        if (HP == null || HP.IsEmpty)
        {
            return false;
        }

        HP.Subtract(damage);

        var isDead = HP.IsEmpty;

        if (isDead)
        {
            Die();
        }

        return isDead;
    }
    
    public virtual void SetAnimationSpeed(float speed)
    {
    }

    private void Die()
    {
        var explosion = Instantiate(GameController.Instance.BattleEffects.BangExplosion);
        explosion.transform.position = transform.position - new Vector3(0, 0, 0.01f) + DefaultPartSize / 2;

        gameObject.SetActive(false);
        Died(this);
        
        Destroy(gameObject);
    }
}
