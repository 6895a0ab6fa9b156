/*
 * Keeps two lists of objects in step with the Toggle on this object: the first list is active
 * while it is on and the second while it is off. Start applies the current state once and then
 * listens for changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UI_ToggleGameObjectsToggle : MonoBehaviour
{
    [SerializeField] private GameObject[] ActiveWhenToggleOn;
    [SerializeField] private GameObject[] ActiveWhenToggleOff;
    private Toggle m_Toggle;

    private void Start()
    {
        m_Toggle = GetComponent<Toggle>();
        ToggleChanged(m_Toggle.isOn);
        m_Toggle.onValueChanged.AddListener(ToggleChanged);
    }

    void SetGameObjectsActive(GameObject[] gameObjects, bool state)
    {
        foreach (GameObject g in gameObjects)
        {
            g.SetActive(state);
        }
    }

    void ToggleChanged(bool value)
    {
        SetGameObjectsActive(ActiveWhenToggleOn, value);
        SetGameObjectsActive(ActiveWhenToggleOff, !value);
    }
}
