/*
 * Fills one standings row with a name and a score, and colors its name ribbon so the local
 * player's row stands out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PositionLabel : MonoBehaviour
{
    public Text scoreLabel;
    public Text nameLabel;
    public Image[] scoreRibbonbg;
    public Image[] scoreRibbonborder;
    public Image[] nameRibbonbg;
    public Image[] nameRibbonborder;

    Color blue = new Color(0,0.274509804f,0.305882353f);
    Color bluealpha = new Color(0,0.274509804f,0.305882353f,0.345098039f);
    Color orange = new Color(0.988235294f,0.501960784f,0.207843137f);
    Color white = new Color(1,1,1);
    Color whitetext = new Color(0.960784314f,0.909803922f,0.835294118f);
    Color whitealpha = new Color(1,1,1,0.7f);
    Color none = new Color(1,1,1,0.3f);

    private bool _isPlayer;

    /// <summary>
    /// Setting this recolors each name ribbon background and border and the name text; the score
    /// ribbons keep their colors.
    /// </summary>
    public bool isPlayer
    {
        get{
            return _isPlayer;
        }
        set{
            _isPlayer = value;

            for (int i = 0; i < nameRibbonbg.Length; i++) {
                nameRibbonbg[i].color = (_isPlayer) ? orange : whitealpha;
            }

            for (int i = 0; i < nameRibbonborder.Length; i++) {
                nameRibbonborder[i].color = (_isPlayer) ? blue : bluealpha;
            }


            nameLabel.color = (_isPlayer) ? whitetext : blue;

        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// For the player's row the name is shortened once, cached on GameLogic and reused on every
    /// later call. Names over 5 characters become the first 5 plus an ellipsis, e.g. Racer123
    /// becomes Racer..., but the name Player is kept whole. A difficulty of 0 or more is appended,
    /// e.g. 2 adds " / 2".
    /// </summary>
    public void SetValues(string name, string score,bool player,int difficulty = -1)
    {
        if(player){
            if(GameLogic.Instance.playerNameShorter.Length == 0){
                    if(name.Length > 5 && !name.Equals("Player")){
                        GameLogic.Instance.playerNameShorter = name.Substring(0,5) + "...";
                    }else{
                        GameLogic.Instance.playerNameShorter = name;
                    }
            }

            name = GameLogic.Instance.playerNameShorter;
        }

        nameLabel.text = name;
        scoreLabel.text = score;
        isPlayer = player;

        if(difficulty > -1)
            nameLabel.text += " / " + difficulty;
    }
}
