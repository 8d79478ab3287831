/*
 * Builds a strip of level badges from the experience templates and scrolls it to the player's
 * current level. SuperOnAwake clones one template row per experience template into Content, fills
 * each row's threshold, badge, gift and progress bar, and stores the row for the current level in
 * NowLevel. SuperOnStart then schedules MoveToNowLevel, which tweens Content's x position toward
 * that stored row.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class LevelPanel : EffectWidget
{
    private RectTransform NowLevel;

    private RectTransform mContent;

    private RectTransform mItem_Level;

    private RectTransform ScrollView;

    protected override void SuperOnAwake()
    {

        ScrollView = MTUtils.FindComponent<RectTransform>(base.gameObject, "Scroll View");
        mContent = MTUtils.FindComponent<RectTransform>(base.gameObject, "Content");
        mItem_Level = MTUtils.FindComponent<RectTransform>(gameObject, "Item_Level");

        var temps = ExpTemplate.Lis();
        var NowTemp = GameArchives.GetExpTemp();
        for (var i = 0; i < temps.Count; i++)
        {
            var mItem = Instantiate(mItem_Level, mContent.transform).gameObject;
            if (i==0) {
                MTUtils.FindComponent<Text>(mItem, "tx_exp").text = "";
            } else {
                // Each row shows the MaxExp of the template before it; the first row has no
                // predecessor, so its text is left blank.
                MTUtils.FindComponent<Text>(mItem, "tx_exp").text = temps[i-1].MaxExp.ToString();
            }
            MTUtils.FindComponent<Image>(mItem, "icon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + temps[i].Level);
            if (temps[i].GiftIcon!="") {
                MTUtils.FindComponent<Image>(mItem, "sp_gift").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, temps[i].GiftIcon);
            } else {
                MTUtils.FindComponent<Image>(mItem, "gift").gameObject.SetActive(false);
            }
            // The final row has no bar after it.
            if (i == temps.Count-1) {
                MTUtils.FindComponent<UGUISlider>(mItem, "level").gameObject.SetActive(false);
            }
            // Levels below the current one get a full bar and levels above get an empty one. The
            // current row gets the saved progress, a 1.4x larger icon and the self marker, and
            // becomes the scroll target.
            if (temps[i].Level<NowTemp.Level) {
                MTUtils.FindComponent<UGUISlider>(mItem, "level").Value = 1;
            } else if (temps[i].Level == NowTemp.Level) {
                NowLevel = mItem.GetComponent<RectTransform>();
                MTUtils.FindComponent<Image>(mItem, "icon").rectTransform.sizeDelta *= 1.4f;
                MTUtils.FindComponent<UGUISlider>(mItem, "level").Value = GameArchives.GetExpProgress();
                MTUtils.FindComponent<Image>(mItem, "sp_self").gameObject.SetActive(true);
                
            } else {
                MTUtils.FindComponent<UGUISlider>(mItem, "level").Value = 0;
            }
        }
        // The template is hidden only after the loop, because clones copy its active state and
        // would otherwise start hidden too.
        mItem_Level.gameObject.SetActive(false);
        MTUtils.FindComponent<Button>(gameObject, "btn_Continue").onClick.AddListener(()=> {
            FadeOutAndDestroy();
        });
    }

    protected override void SuperOnStart()
    {
        // The scroll starts 0.3 seconds later through Invoke by method name, so any rename of
        // MoveToNowLevel must also change this string.
        Invoke("MoveToNowLevel", 0.3f);
    }

    private void MoveToNowLevel()
    {
        // The target subtracts the row's x and adds half the view width and half a row width. For
        // example, a row at 1200 in an 800-wide view with 200-wide rows gives -1200 + 400 + 100 =
        // -700.
        var toX = 0 - NowLevel.anchoredPosition.x + ScrollView.rect.width * 0.5f + mItem_Level.rect.width * 0.5f;
        // Positive offsets and those within half a view width keep the start position. Offsets
        // past the far end are clamped so Content's right edge meets the view's right edge; for
        // example, view 800 and content 3000 clamp to -2200.
        if (toX > 0f || Mathf.Abs(toX) < ScrollView.rect.width * 0.5f)
        {
            toX = 0f;
        }
        else if (toX < ScrollView.rect.width - mContent.rect.width)
        {
            toX = ScrollView.rect.width - mContent.rect.width;
        }
        // Content slides from its current x to the target over 0.5 seconds, and its y is kept.
        DOTween.To(() => mContent.anchoredPosition.x, (float a) =>
        {
            mContent.anchoredPosition = new Vector2(a, mContent.anchoredPosition.y);
        }, toX, 0.5f);
    }


}
