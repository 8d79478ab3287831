using UnityEngine.UI;

/// <summary>
/// Counts 3, 2, 1, GO on tx_time a second apart, then fires ED_OnTimeDownEnd and goes.
/// </summary>
public class TimeDownPanel : EffectWidget
{
    public ED_Void ED_OnTimeDownEnd;

    /// <summary>
    /// Set for the tutorial round.
    /// </summary>
    public bool _isGuidance = false;

    Text tx_time;
    int mTime = 3;

    protected override void SuperOnAwake()
    {
        tx_time = MTUtils.FindComponent<Text>(gameObject, "tx_time");
    }

    protected override void SuperOnStart()
    {
        InvokeRepeating("TimeDown", 0f, 1f);
    }

    void TimeDown()
    {
        if (mTime > 0)
        {
            tx_time.text = "" + mTime;
            SampleSound2D.PlayEffect("timedown");
        }
        else if (mTime == 0)
        {
            tx_time.text = "GO";
            SampleSound2D.PlayEffect("go");
        }
        else
        {
            CancelInvoke("TimeDown");
            ED_OnTimeDownEnd?.Invoke();
            DirectDestroy();
        }
        mTime--;
    }
}
