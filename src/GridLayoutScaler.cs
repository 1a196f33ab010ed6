/*
 * Shrinks a grid layout's cells once on Awake, so that one row of shown shop tabs fits the rect's
 * width. Cell width and horizontal spacing scale by the same factor, and cell height stays the
 * same.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutScaler : MonoBehaviour {

    private RectTransform rectTransform;
    public GridLayoutGroup layoutGroup;
    public ShopController shopCtrl;

    // Use this for initialization
    void Awake() {
        this.rectTransform = GetComponent<RectTransform>();
        if (layoutGroup == null)
            layoutGroup = GetComponent<GridLayoutGroup>();
        if (layoutGroup != null)
            this.SetGridLayoutGroup();
    }

    void SetGridLayoutGroup() {
        if (shopCtrl == null) {
            shopCtrl = ShopController.Instance;
        }
        var layoutWidth = this.rectTransform.rect.width;
        var cellWidth = this.layoutGroup.cellSize.x;
        var cellHeight = this.layoutGroup.cellSize.y;
        var spacingX = this.layoutGroup.spacing.x;
        var spacingY = this.layoutGroup.spacing.y;
        float canvasWidth = 0f;
        // Without a shop controller nothing is resized.
        if (shopCtrl != null) {
            // Row width is n cells plus n-1 gaps: 5 tabs with cell 200 and spacing 20 give 1080.
            // In a 900-wide rect the cell becomes about 166.7 and the spacing about 16.7, which
            // again total 900.
            canvasWidth = shopCtrl.tabs.Where(o => o.show).Count() * (cellWidth + spacingX) - spacingX;
            if (canvasWidth > layoutWidth) {
                var newCellWidth = layoutWidth * cellWidth / canvasWidth;
                if(spacingX > 0)
                    this.layoutGroup.spacing = new Vector2(spacingX * (newCellWidth / cellWidth), spacingY); ;
                this.layoutGroup.cellSize = new Vector2(newCellWidth, cellHeight);
            }
        }
    }
}
