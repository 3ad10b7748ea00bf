/*
 * Fills one row of the results table with position, name, score, car name and star rating, and
 * colors its ribbons and texts for the local player.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsPositionLabel : MonoBehaviour
{
    public Text PositionLabel;
    public Text scoreLabel;
    public Text nameLabel;
    public Text carLabel;
    public Image[] stars;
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
    /// Setting this recolors all four ribbon groups and the name, car and score texts, using the
    /// stronger colors for the player's row.
    /// </summary>
    public bool isPlayer
    {
        get{
            return _isPlayer;
        }
        set{
            _isPlayer = value;

            for (int i = 0; i < scoreRibbonbg.Length; i++) {
                scoreRibbonbg[i].color = (_isPlayer) ? bluealpha : none;
            }

            for (int i = 0; i < scoreRibbonborder.Length; i++) {
                scoreRibbonborder[i].color = (_isPlayer) ? white : whitealpha;
            }

            for (int i = 0; i < nameRibbonbg.Length; i++) {
                nameRibbonbg[i].color = (_isPlayer) ? orange : whitealpha;
            }

            for (int i = 0; i < nameRibbonborder.Length; i++) {
                nameRibbonborder[i].color = (_isPlayer) ? blue : bluealpha;
            }

            nameLabel.color = (_isPlayer) ? white : blue;
            carLabel.color = (_isPlayer) ? white : blue;
           scoreLabel.color = (_isPlayer) ? white : blue;

        }
    }

    /// <summary>
    /// The player's name is shortened once and cached on GameLogic.playerNameShort. Names of 10
    /// characters or fewer are kept, and longer ones become 10 plus an ellipsis. Later calls reuse
    /// the cached text whatever name they pass.
    /// </summary>
    public void SetValues(string name,string score, string carname,string position,int star,bool player, bool career)
    {
        if(player){
            if(GameLogic.Instance.playerNameShort.Length == 0){
                if(name.Length > 10){
                    GameLogic.Instance.playerNameShort = name.Substring(0,10) + "...";
                }else{
                    GameLogic.Instance.playerNameShort = name;
                }
            }
            name = GameLogic.Instance.playerNameShort;
        }

        nameLabel.text = name;
        scoreLabel.text = score;
        isPlayer = player;
        carLabel.text = carname;
        PositionLabel.text = position;

        // Stars show only in career mode and only at indices below the rating, colored full for
        // the player and faint otherwise. E.g. career with star 2 and three images shows the first
        // two and hides the third; star 0 or a non-career row hides them all.
        for (int i = 0; i < stars.Length; i++) {
            stars[i].gameObject.SetActive(career);
            if(star == 0){
                stars[i].gameObject.SetActive(false);
            }else{
                if(i < star){
                    stars[i].color = (player) ? white : none;
                }else{
                    stars[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
