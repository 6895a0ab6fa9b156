using UnityEngine;

/// <summary>
/// A menu page within a UIMenu that has defined events that can occur when the MenuStage is seen.
/// </summary>
public class MenuStage : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField]
    private GameObject rootOverride;
    #endregion

    #region Getters
    private GameObject root
    {
        get
        {
            // The override lets a stage show and hide a different object than the one holding this
            // script.
            if (rootOverride != null)
                return rootOverride;
            else
                return this.gameObject;
        }
    }
    #endregion

    //Concretes
    #region Public Methods
    public virtual void OpenMenuStage()
    {
        // Checks the object's own active flag, so a stage under an inactive parent can report
        // open.
        if (!root.activeSelf)
        {
            root.SetActive(true);
        }
    }

    public virtual void CloseMenuStage()
    {
        if (root.activeSelf)
        {
            root.SetActive(false);
        }
    }

    public bool IsOpen()
    {
        return root.activeSelf;
    }

    /// <summary>
    /// Instead of going back to default MenuStage when the back button is pressed, go here
    /// </summary>
    /// <returns></returns>
    public virtual bool OverrideGoBack()
    {
        return false;
    }

    #endregion
}
