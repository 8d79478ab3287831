using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation clip events call OnAnimationEvent with an event name, which runs the callback set
/// for that name. Names without a callback are ignored.
/// </summary>
public class UGUIAnimationEvent : MonoBehaviour
{
    Dictionary<string, ED_Void> Dic_CallBack = new Dictionary<string, ED_Void>();

    public void SetCallBackEvent(string name, ED_Void cb)
    {
        Dic_CallBack[name] = cb;
    }

    public void OnAnimationEvent(string name)
    {
        ED_Void t_CallBack;
        if (Dic_CallBack.TryGetValue(name, out t_CallBack) && t_CallBack != null)
        {
            t_CallBack();
        }
    }
}
