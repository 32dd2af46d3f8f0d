using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the scoreboard: a player's name, kills, deaths and score.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    public Text playerName;
    public Text kills;
    public Text deaths;
    public Text score;

    public Image background;

    public Color mineColor = Color.yellow;

    public void SetInfo(string name, string kills, string deaths, string score)
    {
        playerName.text = name;
        this.kills.text = kills;
        this.deaths.text = deaths;
        this.score.text = score;
    }

    /// <summary>
    /// Marks the local player's own row.
    /// </summary>
    public void SetMine()
    {
        background.color = mineColor;
    }
}
