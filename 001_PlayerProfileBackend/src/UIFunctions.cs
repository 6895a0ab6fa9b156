/*
 * Gives a button a method that switches its own GameObject between active and inactive.
 */
using UnityEngine;

public class UIFunctions : MonoBehaviour {

	public void ToggleActive(){
        gameObject.SetActive(!gameObject.activeSelf);
    }

}
