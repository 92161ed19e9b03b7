/*
 * Destroys its own GameObject when Close is called, e.g. from a button.
 */
using UnityEngine;

public class WrongAnswerCloseButton : MonoBehaviour
{
    public void Close(){
        Destroy(gameObject);
    }
}
