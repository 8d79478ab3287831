/*
 * ShakeCamera jitters the local x and y around the position stored in Awake for 0.3 s, then
 * restores it.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shakes its transform briefly around its resting local position.
/// </summary>
public class ShakeObj : MonoBehaviour
{
    Vector3 mRestPos;

    void Awake()
    {
        mRestPos = transform.localPosition;
    }

    public void ShakeCamera()
    {
        DOTween.Kill(this);
        DOTween.To(() => 0f, (t) =>
        {
            // Offsets reach 0.2 per axis at t = 0 and 0.1 at t = 0.5.
            transform.localPosition = mRestPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * 0.2f * (1f - t);
        }, 1f, 0.3f).SetId(this).OnComplete(() =>
        {
            transform.localPosition = mRestPos;
        });
    }
}
