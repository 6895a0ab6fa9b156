/*
 * Copies a target RectTransform's local position onto this object every frame.
 */
using UnityEngine;

public class UI_MatchRectTransform : MonoBehaviour {

    private RectTransform rt;

    [SerializeField]
    private RectTransform target;

    private bool init;

    private void Start() {

        rt = GetComponent<RectTransform>();

        // Copying runs only if both transforms were present at Start; a target assigned later is
        // never tracked.
        init = (rt != null && target != null);

    }

    private void Update() {

        if(init){
            rt.localPosition = target.localPosition;
        }

    }
}
