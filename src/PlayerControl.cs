/*
 * On Awake, each child Text whose object name starts with "@" gets its text from the string
 * template keyed by that name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerControl : MonoBehaviour
{
    void Awake()
    {
        Text[] t_Text = GetComponentsInChildren<Text>();

        foreach (var item in t_Text)
        {
            if(item.name.StartsWith("@")) {
                item.text = StringTemplate.Tem(item.name).text;
            }
        }
    }
}
