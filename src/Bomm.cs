using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled bomb: placed at Birth, lies free, is carried and thrown, and explodes after
/// GameSetting.BombTimeDown or when a thrown bomb reaches another actor.
/// </summary>
public class Bomm : MonoBehaviour
{
    /// <summary>
    /// Every active bomb, for pickups.
    /// </summary>
    public static List<Bomm> Lis_Bomm = new List<Bomm>();

    /// <summary>
    /// Tutorial bombs are placed at BirthPos, others at a random point of the arena.
    /// </summary>
    public bool _isGuidance = false;
    public Vector3 BirthPos;

    /// <summary>
    /// Actors and fractured objects within this ground distance are hit by the blast.
    /// </summary>
    public float radius = 2f;

    public FracturedObject[] m_aFracturedObjects;

    /// <summary>
    /// Fires once when it explodes, then is cleared.
    /// </summary>
    public ED_Void ED_OnBombExplode;

    /// <summary>
    /// Called with true then false when a bomb the player threw reaches another actor.
    /// </summary>
    public ED_1Param<bool> OnBombHitForPlayer;

    public BommStateType mState = BommStateType.Idle;

    Actor mThrower;
    float mGroundY;
    Rigidbody sRigidbody;

    void Awake()
    {
        sRigidbody = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        Lis_Bomm.Add(this);
    }

    void OnDisable()
    {
        Lis_Bomm.Remove(this);
        CancelInvoke();
    }

    /// <summary>
    /// Distance on the ground plane.
    /// </summary>
    public static float FlatDistance(Vector3 a, Vector3 b)
    {
        a.y = b.y;
        return Vector3.Distance(a, b);
    }

    public void TransState(BommStateType state)
    {
        mState = state;
        sRigidbody.velocity = Vector3.zero;
        if (state == BommStateType.Birth)
        {
            // A pooled bomb starts with no handlers; callers attach theirs after Birth.
            ED_OnBombExplode = null;
            OnBombHitForPlayer = null;
            mThrower = null;
            transform.position = _isGuidance ? BirthPos : new Vector3(Random.Range(-5f, 5f), 0f, Random.Range(-5f, 5f));
            mGroundY = transform.position.y;
            CancelInvoke();
            Invoke("Explode", GameSetting.Instance.BombTimeDown);
            mState = BommStateType.Idle;
        }
        else if (state == BommStateType.Idle)
        {
            transform.position = new Vector3(transform.position.x, mGroundY, transform.position.z);
        }
    }

    public void Throw(Actor thrower, Vector3 velocity)
    {
        mThrower = thrower;
        mState = BommStateType.Fly;
        sRigidbody.velocity = velocity;
    }

    /// <summary>
    /// In flight: falls, explodes on reaching an actor other than the thrower, lies free on
    /// landing.
    /// </summary>
    void FixedUpdate()
    {
        if (mState != BommStateType.Fly)
        {
            return;
        }
        sRigidbody.velocity += Vector3.down * 9.8f * Time.deltaTime;
        Actor t_hit = Actor.Lis_Actor.Find(item => item != mThrower && FlatDistance(item.transform.position, transform.position) < 1f);
        if (t_hit != null)
        {
            if (mThrower is PlayerActor && OnBombHitForPlayer != null)
            {
                OnBombHitForPlayer(true);
                OnBombHitForPlayer(false);
            }
            Explode();
        }
        else if (transform.position.y <= mGroundY && sRigidbody.velocity.y < 0)
        {
            TransState(BommStateType.Idle);
        }
    }

    /// <summary>
    /// Kills the actors within radius (crediting the thrower), breaks the fractured objects within
    /// it, plays the chosen bomb effect and goes back to the pool.
    /// </summary>
    void Explode()
    {
        CancelInvoke();
        mState = BommStateType.Explode;
        foreach (Actor t_actor in Actor.Lis_Actor.ToArray())
        {
            if (t_actor.mHoldBomm == this)
            {
                t_actor.mHoldBomm = null;
            }
            if (FlatDistance(t_actor.transform.position, transform.position) <= radius)
            {
                t_actor.Death(mThrower);
            }
        }
        if (m_aFracturedObjects != null)
        {
            foreach (FracturedObject t_obj in m_aFracturedObjects)
            {
                if (t_obj != null && FlatDistance(t_obj.transform.position, transform.position) <= radius)
                {
                    t_obj.Explode();
                }
            }
        }
        string t_key = GameArchives.IsProbationBomb ? GameArchives.BombProbationEffectKey : GameArchives.BombEffectKey;
        GameObject t_effect = Singleton<PoolManager>.Instance.CreatePool("Explode/Explode_" + t_key, PoolType.Effect);
        t_effect.transform.position = transform.position;
        t_effect.GetComponent<ParticleSystem>().Play();
        Singleton<PoolManager>.Instance.RecyclePool(2f, t_effect);
        SampleSound2D.PlayEffect("explode");
        ED_Void t_event = ED_OnBombExplode;
        ED_OnBombExplode = null;
        t_event?.Invoke();
        Singleton<PoolManager>.Instance.RecycleObj(gameObject);
    }
}
