/*
 * Makes one fruit slot above a 3D tree, showing either a growing fill with a countdown or a grown
 * fruit. While the fruit is grown, dragging it pulls the tree through its parent TreeLayoutItem3D.
 * In Start each fruit finds that parent and registers itself, after which the parent drives it
 * through UpdateUI and PlayInstaGrowEffect. Drag start and end turn orchard swiping off and back
 * on and forward to BeginTreeInteraction and EndTreeInteraction, and between them LateUpdate makes
 * the fruit follow the touch.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class TreeLayoutItem3DFruit : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private TreeLayoutItem3D treeLayoutItem;
    private Vector2 restLocalPos;

    [SerializeField] private GameObject fruitDisplayRoot;
    [SerializeField] private Image fillImage;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private TextMeshProUGUI countDownText;
    [SerializeField] private GameObject filledImages;
    [SerializeField] private Image filledImage;

    [SerializeField] private float instaGrowChargeTime = 1f;
    [SerializeField] private ParticleSystem instaGrowChargeParticlesPrefab;
    private ParticleSystem currentInstaGrowChargeParticles;

    private float previousRealProgress;
    private float progresser;
    private bool inDrag = false;
    private bool inInstaGrow = false;

    Animator m_Animator;

    Camera eventCamera;

    void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    private void Start()
    {
        treeLayoutItem = GetComponentInParent<TreeLayoutItem3D>();

        // The rest position is saved before any drag so that OnEndDrag can return the fruit here.
        restLocalPos = transform.localPosition;

        treeLayoutItem.AddToFruitUIs(this);
    }

    public bool GetIsInDrag()
    {
        return inDrag;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Growing or charging fruit cannot be dragged; end-drag runs only for a drag begun here, so
        // the begin and end handling stay paired.
        if (IsGrowing() || inInstaGrow)
        {
            return;
        }

        eventCamera = eventData.pressEventCamera;
        OrchardMenu.SetSwipingEnabled(false);
        treeLayoutItem.BeginTreeInteraction(InputHandler.GetTouchPosition());
        HapticsHandler.Vibrate(HapticsHandler.VibrateType.Selection);
        inDrag = true;
    }

    private void LateUpdate()
    {
        if (IsGrowing() || inInstaGrow)
        {
            return;
        }

        // While dragging, the fruit is placed at the touch point, converted into its parent's
        // local space with the camera saved at drag start. If no touch is reported, the fruit
        // holds its last spot.
        if (inDrag)
        {
            if (InputHandler.IsTouching())
            {
                Vector2 localPos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform.parent, InputHandler.GetTouchPosition(), eventCamera, out localPos);
                transform.localPosition = localPos;
                filledImages.gameObject.SetActive(false);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!inDrag)
        {
            return;
        }

        if (m_Animator)
        {
            // Resetting before setting restarts the nudge cleanly even if an earlier trigger is
            // still pending.
            m_Animator.ResetTrigger("PullNudge");
            m_Animator.SetTrigger("PullNudge");
        }

        OrchardMenu.SetSwipingEnabled(true);
        transform.localPosition = restLocalPos;
        treeLayoutItem.EndTreeInteraction();
        inDrag = false;
    }

    void EnableEventSystems()
    {
        EventSystem[] allSystems = GameObject.FindObjectsOfType<EventSystem>();
        if(allSystems != null && allSystems.Length > 0)
        {
            foreach(EventSystem es in allSystems)
            {
                if (es != null)
                {
                    es.enabled = true;
                }
            }
        }
    }

    void DisableEventSystems()
    {
        EventSystem[] allSystems = GameObject.FindObjectsOfType<EventSystem>();
        if (allSystems != null && allSystems.Length > 0)
        {
            foreach (EventSystem es in allSystems)
            {
                if (es != null)
                {
                    es.enabled = false;
                }
            }
        }
    }

    public void PlayInstaGrowEffect()
    {
        // This guard stops overlapping runs, and inInstaGrow also blocks dragging until the
        // routine ends.
        if (!inInstaGrow)
        {
            StartCoroutine(InstaGrowEffectRoutine());
        }
    }

    IEnumerator InstaGrowEffectRoutine()
    {
        inInstaGrow = true;

        fruitDisplayRoot.SetActive(false);
        if(currentInstaGrowChargeParticles == null)
        {
            // The particles are created once as a child and reused on later runs.
            currentInstaGrowChargeParticles = Instantiate(instaGrowChargeParticlesPrefab, transform.position, transform.rotation, transform);
        }

        currentInstaGrowChargeParticles.Play();
        // The real-time wait ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(instaGrowChargeTime);
        currentInstaGrowChargeParticles.Stop();
        fruitDisplayRoot.SetActive(true);

        inInstaGrow = false;
    }

    public void UpdateUI(FruitTree tree)
    {
        // The tree's elapsed value is a whole number, since it feeds the integer subtraction
        // below. progresser resyncs to it whenever it changes and adds frame time in between for a
        // smooth fill. With a spawn time of 60 and 30 elapsed, half a second later the target fill
        // is 30.5/60, about 0.51, and the countdown shows 30 seconds.
        if (tree.GetDifferenceBetweenLastSpawnDateTimeAndNow() != previousRealProgress)
        {
            previousRealProgress = tree.GetDifferenceBetweenLastSpawnDateTimeAndNow();
            progresser = previousRealProgress;
        }

        progresser += Time.unscaledDeltaTime;

        float currentFillValue = progresser / tree.GetFruitSpawnTime();
        fillImage.fillAmount = Mathf.Lerp(fillImage.fillAmount, currentFillValue, 10f * Time.unscaledDeltaTime);
        ulong secondsLeft = tree.GetFruitSpawnTime() - tree.GetDifferenceBetweenLastSpawnDateTimeAndNow();
        string countDownString = StringUtilities.GetShortenedTimeString(secondsLeft);
        countDownText.text = countDownString;
        filledImages.gameObject.SetActive(false);

        if (m_Animator)
        {
            m_Animator.SetBool("IsGrown", false);
        }
    }

    public void UpdateUI(bool isGrown)
    {
        fillImage.fillAmount = (isGrown ? 1f : 0f);
        countDownText.text = string.Empty;
        // While the fruit is dragged, both the grown art and the IsGrown animator flag stay off.
        filledImages.gameObject.SetActive(isGrown && !inDrag);

        if (m_Animator)
        {
            m_Animator.SetBool("IsGrown", isGrown && !inDrag);
        }
    }

    bool IsGrowing()
    {
        // Non-empty countdown text marks a growing fruit: UpdateUI(tree) sets it and
        // UpdateUI(bool) clears it.
        return !string.IsNullOrEmpty(countDownText.text);
    }

    public void OnDrag(PointerEventData eventData)
    {
        
    }

    public void SetColors(Color fill, Color background)
    {
        // Color.clear means the prefab's own colour is kept.
        if (fill != Color.clear)
        {
            filledImage.color = fill;
            fillImage.color = fill;
        }
        
        if(background != Color.clear)
        {
            backgroundImage.color = background;
        }
    }
}
