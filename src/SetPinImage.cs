using UnityEngine;
using UnityEngine.UI;

public class SetPinImage : MonoBehaviour
{
    public Image image;

    /// <summary>
    /// The active piece is drawn at full alpha and every other piece as a faint 7.5% copy under it.
    /// </summary>
    public void SetupImage(PinData _pinData, int _activePieceID){
        image.sprite = _pinData.Pieces[_activePieceID].Sprite;

        for (int i = 0; i < _pinData.Pieces.Count; i++)
        {
            if(i != _activePieceID){
                // The copies are children of the image, so they draw on top of it in sibling
                // order.
                var go = Instantiate(image.gameObject, image.gameObject.transform);
                // The copy also holds copies of the earlier faint pieces; only the image itself is kept.
                foreach (Transform copiedPiece in go.transform) { Destroy(copiedPiece.gameObject); }
                var _image = go.GetComponent<Image>();
                _image.sprite = _pinData.Pieces[i].Sprite;
                _image.color = new Color(1,1,1,0.075f);
                go.SetActive(true);
            }
        }
    }
}
