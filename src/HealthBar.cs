/*
 * Shows a bar above one tile in screen space. Setup binds the game, the tile and the owner colour,
 * then calls UpdateHealthBar, which sets visibility, position and fill widths and can be run again
 * whenever the tile changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Game game;
    public RectTransform rectTransform;
    public RectTransform fill1, fill2;
    public Image fillColor1, fillColor2;

    public Tile tile;

    public void Setup(Game g, Tile t)
    {
        game = g;
        tile = t;
        // An owner of -1 gets a fixed dark grey; any other value is used as an index into
        // game.players.
        fillColor1.color = (tile.player == -1) ? new Color(0.2f, 0.2f, 0.2f) : game.players[tile.player].color;

        UpdateHealthBar();
    }

    public void UpdateHealthBar()
    {
        gameObject.SetActive(game.settings.showHealthBars && (tile.health < tile.buildingData.maxHealth || tile.shield < tile.buildingData.maxShield || tile.constructing));

        if (game.settings.showHealthBars)
        {
            bool small = (tile.constructing || tile.isShield);

            rectTransform.position = Camera.main.WorldToScreenPoint(tile.p + Vector3.up * (tile.building.hitboxHeight + 0.25f));
            // The full width is 126, so 50 of 100 health gives 63; the bar drops from 14 to 7 tall
            // whenever the second fill is shown under it.
            fill1.sizeDelta = new Vector2((tile.health / tile.buildingData.maxHealth) * 126, (small) ? 7 : 14);
            rectTransform.localScale = game.healthBarScale;

            fill2.gameObject.SetActive(small);

            if (small)
            {
                if (tile.constructing)
                {
                    // The second fill shows progress: 3 of 12 remaining gives (1 - 0.25) * 126 =
                    // 94.5.
                    fill2.sizeDelta = new Vector2((1 - (tile.constructionTimeRemaining / tile.buildingData.constructionTime)) * 126, 7);
                }
                else
                {
                    fill2.sizeDelta = new Vector2((tile.shield / tile.buildingData.maxShield) * 126, 7);
                }
            }
        }
    }
}
