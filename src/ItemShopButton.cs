/*
 * Records which booster a shop button stands for and exposes its child label's text. Text reads
 * empty and ignores writes until Awake has found a label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemShopButton : MonoBehaviour
{
    #region Variables
    private Button _button = null;
    private Button Button { get { return _button; } }

    private Text _label = null;

    [HideInInspector]
    public GameItems Type = GameItems.Nothing;

    public string Text
    {
        get { return _label != null ? _label.text : string.Empty; }
        set { if (_label != null) _label.text = value; }
    }
    #endregion
    #region Unity functions
    void Awake()
    {
        _button = GetComponent<Button>();

        _label = GetComponentInChildren<Text>();
    }
    #endregion
}
