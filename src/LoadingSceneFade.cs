/*
 * Fades the child Image named "Image" from transparent to white before loading and back to
 * transparent afterwards, 0.3 s each way. The callback runs when a fade completes, and
 * SetUpdate(true) lets the fades run at a time scale of zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class LoadingSceneFade : LoadingScene
{
    Image image;
    protected override void Init()
    {
        image = MTUtils.FindComponent<Image>(gameObject, "Image");
        image.color = new Color(1f, 1f, 1f, 0f);
    }
    protected override void Enter(Action callback)
    {
        DOTween.To(() => image.color, (c) => { image.color = c; }, Color.white, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            callback();
        });
    }

    protected override void Exit(Action callback)
    {
        DOTween.To(() => image.color, (c) => { image.color = c; }, new Color(1f, 1f, 1f, 0f), 0.3f).SetUpdate(true).OnComplete(() =>
        {
            callback();
        });
    }
}
