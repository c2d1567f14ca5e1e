using UnityEngine;

/// <summary>
/// Records one item use with its rank, cell and colour.
/// </summary>
public struct sItemAction
{
    public CBoardManager.eItemId ItemId;     //  Id of Item
    
    public int iItemRank;
    public int iCol;        //  Column of Item
    public int iRow;        //  Row of Item
    /// <summary>
    /// Colour defaults to 0 when the item has none.
    /// </summary>
    public int iColor;      //  Color of Item  

    public sItemAction(CBoardManager.eItemId itemId, int itemRank, int col, int row, int color = 0)
    {
        this.ItemId = itemId;

        this.iItemRank = itemRank;
        this.iCol = col;
        this.iRow = row;
        this.iColor = color;
    }
}
