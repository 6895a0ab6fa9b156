using UnityEngine;
using UnityEngine.UI;

public class UISparkleTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Button button = GetComponent<Button>();

        if (button != null)
        {
            UISparkleSystemHandler.BedazzleButton(button);
        }
    }
}
