/*
 * Shows the player's gold in a top-bar widget. Create instantiates the prefab under a parent,
 * Awake finds the label and the gold button, and Start refreshes the label from
 * GameArchives.GoldCount ten times a second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GoldPanel : MonoBehaviour
{
    /// <summary>
    /// Write-only: hiding or showing the gold button is its whole effect.
    /// </summary>
    public bool Interactable
    {
        set
        {
            Btn_Gold.gameObject.SetActive(value);
        }
    }

    #region Create
    bool isInteractable = true;
    public static GoldPanel Create(GameObject parent)
    {
        return MTUtils.InstantiateDump("UI/Prefabs/GoldPanel", parent).GetComponent<GoldPanel>();
    }
    #endregion

    #region Data
    public Text lb_goldcount;
    #endregion
    #region UI
    Button Btn_Gold;
    #endregion

    #region UnityFunc
    void Awake()
    {
        lb_goldcount = MTUtils.FindComponent<Text>(gameObject, "lb_goldcount");
        Btn_Gold = MTUtils.FindComponent<Button>(gameObject, "btn_gold");
        Btn_Gold.onClick.AddListener(OpenShop);
    }
    void Start()
    {
        // Starts immediately and repeats every 0.1 seconds; it is called by name, so the string
        // must stay in step with UpdateStarCount.
        InvokeRepeating("UpdateStarCount", 0, 0.1f);
    }

    void UpdateStarCount()
    {
        lb_goldcount.text = "" + GameArchives.GoldCount;
    }
    void OpenShop()
    {

    }
    #endregion


}
