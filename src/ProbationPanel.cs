/*
 * Offers the player a random shop item they have not unlocked, as a trial for watching a rewarded
 * ad. SuperOnAwake filters the shop templates to locked ones and picks one, or destroys the panel
 * when none are left. Accepting runs PlayAds, which reports the ad result to analytics, and on
 * success GetRaw applies the trial after a short delay. The trial sets archive flags and, for
 * character models, reskins the player actor that the caller must assign in sPlayerActor.
 * Declining fades the panel out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class ProbationPanel : EffectWidget
{
    private Image sp_Icon;

    private ShopTemplate ProbationTemp;

    public PlayerActor sPlayerActor;


    protected override void SuperOnAwake()
    {
        sp_Icon = MTUtils.FindComponent<Image>(gameObject, "Icon");
        MTUtils.FindComponent<Button>(gameObject, "Btn_Ads").onClick.AddListener(PlayAds);
        MTUtils.FindComponent<Button>(gameObject, "Btn_NoNeed").onClick.AddListener(() => FadeOutAndDestroy());
        var temps = ShopTemplate.Lis();
        // The index advances only when an item is kept, because RemoveAt shifts the next item into
        // the current slot. Type 1 items are checked as actor models and all other types as
        // effects.
        for (int i = 0; i < temps.Count;)
        {
            if (temps[i].ItemType == 1)
            {
                var objTemp = ActorTemplate.Tem(temps[i].ModelName);
                if (GameArchives.IsUnclockObj(objTemp.ModelName))
                {
                    temps.RemoveAt(i);
                    continue;
                }
                else 
                {
                    i++;
                    continue;
                }
            }
            else
            {
                if (GameArchives.IsUnclockEffect(temps[i].ModelName))
                {
                    temps.RemoveAt(i);
                    continue;
                }
                else
                {
                    i++;
                    continue;
                }
            }
        }

        // Nothing is left to offer once every item is unlocked, so the panel goes at once.
        if (temps.Count == 0)
        {
            DirectDestroy();
            return;
        }
        // Random.Range with integers excludes the upper bound, so any index from 0 to Count - 1
        // can be chosen.
        ProbationTemp = temps[UnityEngine.Random.Range(0, temps.Count)];

        sp_Icon.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, ProbationTemp.IconName);
    }

    protected override void SuperOnStart()
    {
        
    }

    private void PlayAds()
    {
        if (GameApplication.Instance.IsIncentivizedAdAvailable())
        {
            // The callback gets true when the ad finished. Only then is the reward granted, 0.3
            // seconds later through Invoke by name; a cancel is only logged together with the
            // network reachability.
            GameApplication.Instance.ShowIncentivizedAd(b =>
            {
                if (b)
                {
                    GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>()
                    {
                        {"action","finish"},
                        {"from","ProbationPanel"},
                    });
                    Invoke("GetRaw", 0.3f);
                }
                else
                {
                    GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>()
                    {
                        {"action","fail"},
                        {"from","ProbationPanel"},
                        {"reason","cancel"},
                        {"network",Application.internetReachability.ToString()},
                    });
                }
            });
        }
        else
        {
            // When no ad is ready, a tip is shown and the failure is logged as notready.
            PopupTipsPanel.PopupTips("未加载网络");
            GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>()
            {
                {"action","fail"},
                {"from","ProbationPanel"},
                {"reason","notready"},
                {"network",Application.internetReachability.ToString()},
            });
        }
    }

    private void GetRaw()
    {
        // A type 1 trial marks the player as on probation, stores the model key and reskins the
        // actor, then reapplies the saved color. Other types store the key as the trial bomb
        // effect.
        if (ProbationTemp.ItemType == 1)
        {
            var modelTemp = ActorTemplate.Tem(ProbationTemp.ModelName);
            GameArchives.IsProbationPlayer = true;
            GameArchives.PlayerProbationModelKey = modelTemp.ModelName;
            bool IsNew;
            sPlayerActor.ChangeModel(modelTemp.ModelName, out IsNew, true);
            sPlayerActor.ChangeColor(GameArchives.PlayerColor);
                    
        }
        else
        {
            GameArchives.IsProbationBomb = true;
            GameArchives.BombProbationEffectKey = ProbationTemp.ModelName;


        }
        FadeOutAndDestroy();
    }
}
