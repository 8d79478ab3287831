using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pooled coin that hops out of a fallen actor and later flies to the player.
/// </summary>
public class PopupGold : MonoBehaviour
{
    /// <summary>
    /// Coins popped and not yet recycled.
    /// </summary>
    public static List<PopupGold> Lis_PopupGold = new List<PopupGold>();

    /// <summary>
    /// True once it flies to the player or is back in the pool.
    /// </summary>
    public bool IsRecycle = false;

    Vector3 mStartPos;

    void OnDisable()
    {
        IsRecycle = true;
        Lis_PopupGold.Remove(this);
    }

    /// <summary>
    /// Hops from position to a random point beside it after delay seconds.
    /// </summary>
    public void Popup(Vector3 position, float delay = 0)
    {
        IsRecycle = false;
        Lis_PopupGold.Add(this);
        transform.position = position;
        mStartPos = position;
        Invoke("PopupMove", delay);
    }

    void PopupMove()
    {
        Vector3 t_end = mStartPos + new Vector3(Random.Range(-1.5f, 1.5f), 0f, Random.Range(-1.5f, 1.5f));
        DOTween.To(() => 0f, (t) =>
        {
            transform.position = Vector3.Lerp(mStartPos, t_end, t) + Vector3.up * Mathf.Sin(t * Mathf.PI) * 1.5f;
        }, 1f, 0.5f).SetId(this);
    }

    /// <summary>
    /// Flies to the player, then goes back to the pool.
    /// </summary>
    public void RecycleToPlayer(Transform player)
    {
        IsRecycle = true;
        CancelInvoke();
        DOTween.Kill(this);
        Vector3 t_start = transform.position;
        DOTween.To(() => 0f, (t) =>
        {
            transform.position = Vector3.Lerp(t_start, player.position + Vector3.up, t);
        }, 1f, 0.5f).SetId(this).OnComplete(() =>
        {
            Singleton<PoolManager>.Instance.RecycleObj(gameObject);
        });
    }
}
