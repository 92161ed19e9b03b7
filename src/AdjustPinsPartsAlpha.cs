/*
 * Each frame tints one Image per pin piece: full white when the piece is obtained (in collection
 * mode) or offered (otherwise), else white at 25% alpha. images must hold at least as many entries
 * as pindata.Pieces, in the same order. Start takes the data from a parent Pin when one exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdjustPinsPartsAlpha : MonoBehaviour
{
    public bool inCollection = false;
    public PinData pindata;
    List<PinPieceData> prevPinPieceData;

    public List<Image> images;
    Color lowAlphaColor = new Color(1,1,1,0.25f);

    void Start(){
        if(GetComponentInParent<Pin>() != null){
            pindata = GetComponentInParent<Pin>().PinData;
        }
    }

	void Update () {
		for (int i = 0; i < pindata.Pieces.Count; i++)
        {
            if(inCollection){
                if(!pindata.Pieces[i].Obtained){
                    images[i].color = lowAlphaColor;
                }
                else{
                    images[i].color = Color.white;
                }
            }
            else{
                if(!pindata.Pieces[i].Offered){
                    images[i].color = lowAlphaColor;
                }
                else{
                    images[i].color = Color.white;
                }
            }
        }

        prevPinPieceData = pindata.Pieces;
	}
}
