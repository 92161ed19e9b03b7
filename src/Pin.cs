/*
 * Describes a collectible pin with its pieces, limits and claim state. The Pin component attaches
 * that description to scene objects, and the enums name each pin and its rarity.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pin : MonoBehaviour
{
    public PinData PinData;

}

[System.Serializable]
public class PinData
{
    public string DisplayName;
    [SerializeField]
    public Sprite SpriteOnMap;
    /// <summary>
    /// This enum value selects the prefab in the detail panel and is sent in the background check's
    /// query and hash.
    /// </summary>
    public Names Name;
    public PinRarity Rarity;
    public List<PinPieceData> Pieces;
    public List<string> FoundAtTimestamps = new List<string>();
    /// <summary>
    /// The background check compares the server's count for this pin against this limit, which
    /// defaults to 2.
    /// </summary>
    public int NbreMaxCollect = 2;
    public bool New;
    public bool Claimed;
    public bool FreshlyArrivedInCollection = false;
    public string UniqueID;

    /// <summary>
    /// Returns true only when every piece is obtained, and an empty piece list counts as complete;
    /// for example, 3 pieces with 2 obtained gives false.
    /// </summary>
    public bool HasAllPieces()
    {
        int piecesCount = 0;
        for (int i = 0; i < Pieces.Count; i++)
        {
            if (Pieces[i].Obtained)
            {
                piecesCount++;
            }
        }

        if (piecesCount == Pieces.Count)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

[System.Serializable]
public class PinPieceData
{
    public bool Obtained;
    public Sprite Sprite;
    public bool Offered;
}

/// <summary>
/// Unity stores enum fields as their numeric value, so reordering these members changes what saved
/// data and inspector assignments refer to.
/// </summary>
public enum Names
{
    Jersey,
    Rings,
    Snowflake,
    Snowglobe,
    Snowman,
    Excellence,
    Friendship,
    Respect,
    Olympian,
    Pavilion
}

public enum PinRarity
{
    Common,
    Rare,
    Legendary
}
