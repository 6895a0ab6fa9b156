/*
 * Shows a 3D tree with its fruit slots for one orchard card and turns a fruit drag into a
 * pull-and-pick gesture. SetTree spawns the tree model and one fruit UI per spawn position, and
 * each fruit registers itself back through AddToFruitUIs. When a fruit drag starts it calls
 * BeginTreeInteraction, and then TreePullUpdate stretches and tilts the tree each frame until the
 * touch travels far enough. At that point the break effect plays and the tree switches to its
 * spring-back motion. When the drag ends, EndTreeInteraction picks fruit only if that snap
 * happened, and FruitTree's static insta-grow event triggers an effect on this tree's newest
 * fruit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class TreeLayoutItem3D : MonoBehaviour, ILayoutItemMoveable
{
    [SerializeField] private Transform treeRoot;
    [SerializeField] private TreeLayoutItem3DTree treeExamplePrefab;
    private TreeLayoutItem3DTree treeUI;
    [SerializeField] private TreeLayoutItem3DFruit fruitUIPrefab;
    [SerializeField] private ParticleSystem treeBreakFromFruitEffectPrefab;
    private ParticleSystem treeBreakFromFruitEffect;
    [SerializeField] private TreeLayoutItem3DTree outlineTreePrefab;
    [SerializeField] private SoundEffect fruitBreakFromTreeSound;

    /// <summary>
    /// The snap threshold is a fraction of the screen size, as measured by
    /// CheckTouchDistanceForTreeSnap.
    /// </summary>
    const float NORMAILIZED_TREE_SNAP_DISTANCE = 0.12f;
    /// <summary>
    /// This is the local distance moved per slot, the 3D counterpart of the card's reference-width
    /// step.
    /// </summary>
    private float slotMovementAmount = 30f;
    private float slotMovementSpeed = 10f;

    private bool moveLayout = false;
    private Vector3 moveTarget = Vector3.zero;
    private float currentZRotation = 0f;
    private float rotationalVelocity = 0f;
    private float snapBackScaleLerpSpeed = 10f;
    /// <summary>
    /// Spring and damping constants for the rotation in TreeSnapBackUpdate; the scale returns
    /// separately through a plain lerp.
    /// </summary>
    private float snapBackSpringyness = 2.0f;
    private float snapBackDamping = 0.1f;
    private bool isTreeBeingPulled;
    private Vector2 initialTouchScreenPos;
    private Quaternion initialTreeModelRot;
    private Vector3 initialTreeModelScale;
    private Camera cam;

    private FruitTree m_Tree;
    private List<TreeLayoutItem3DFruit> fruitUIs = new List<TreeLayoutItem3DFruit>();

    private void OnEnable()
    {
        // Subscribing on enable and unsubscribing on disable keeps disabled or destroyed items
        // from receiving the static insta-grow event.
        FruitTree.OnAnyTreeInstaGrow += OnInstaGrow;
    }

    private void OnDisable()
    {
        FruitTree.OnAnyTreeInstaGrow -= OnInstaGrow;
    }

    private void Start()
    {
        moveTarget = transform.localPosition;
        // The rotation and scale captured here are the rest pose: the pull stretches against this
        // scale and the snap-back returns to it.
        initialTreeModelRot = treeRoot.rotation;
        initialTreeModelScale = treeRoot.localScale;
        cam = Camera.main;
    }

    void Update()
    {
        if (moveLayout)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, moveTarget, slotMovementSpeed * Time.unscaledDeltaTime);

            // Only x is compared because slot moves are purely horizontal.
            if (Mathf.Abs(moveTarget.x - transform.localPosition.x) < 0.01f)
            {
                transform.localPosition = moveTarget;
                moveLayout = false;
            }
        }

        // Exactly one of pull or snap-back runs each frame. Snap-back runs all the time when idle
        // and holds the tree at rest once it has settled.
        if (isTreeBeingPulled)
        {
            TreePullUpdate();
        }
        else
        {
            TreeSnapBackUpdate();
        }

        // Fruit visuals are refreshed only while the orchard menu is open.
        if (fruitUIs != null && fruitUIs.Count > 0 && UIHandler.IsMenuOpen_OrchardMenu())
        {
            UpdateFruitUIs();
        }
    }

    public void SetTree(FruitTree tree)
    {
        m_Tree = tree;
        TreeLayoutItem3DTree prefabToUse = m_Tree.GetDefinition().GetPrefab();
        if (prefabToUse == null)
        {
            prefabToUse = treeExamplePrefab;
            Debug.LogWarning(m_Tree.GetTreeName() + " does not have a treePrefab set!");
        }

        // The model is parented to treeRoot, so the pull's changes to treeRoot's scale and
        // rotation carry the model with them.
        treeUI = Instantiate(prefabToUse, treeRoot.position, treeRoot.rotation, treeRoot);

        RectTransform[] fruitSpawnPositions = treeUI.GetFruitUISpawnPositions();

        for (int i = 0; i < fruitSpawnPositions.Length; i++)
        {
            // Fruit are parented to each spawn position's parent but not added to fruitUIs here.
            // Each adds itself in its own Start, so the list stays empty until then and follows
            // registration order.
            TreeLayoutItem3DFruit fruitUI = Instantiate(fruitUIPrefab, fruitSpawnPositions[i].position, Quaternion.identity, fruitSpawnPositions[i].parent);
            fruitUI.SetColors(tree.GetDefinition().GetTreeFruitFillColor(), tree.GetDefinition().GetTreeFruitBackgroundColor());
        }
    }

    public void SetOutline()
    {
        // An outline gets no fruit, so fruitUIs stays empty and Update never calls UpdateFruitUIs
        // for it.
        treeUI = Instantiate(outlineTreePrefab, treeRoot.position, treeRoot.rotation, treeRoot);
    }

    public void AddToFruitUIs(TreeLayoutItem3DFruit toBeAdded)
    {
        // Duplicates are refused with a warning.
        if (!fruitUIs.Contains(toBeAdded))
        {
            fruitUIs.Add(toBeAdded);
        }
        else
        {
            Debug.LogWarning("Already have this TreeLayoutItem3DFruit.", gameObject);
        }
    }

    public void UpdateFruitUIs()
    {
        if (m_Tree == null)
        {
            Debug.LogWarning("Do not have a tree right now.", gameObject);
            return;
        }

        int numberOfFruitOnTree = m_Tree.GetNumberOfFruitOnTree();

        // With five slots and two fruit, slots 0 and 1 show grown fruit, slot 2 shows progress
        // toward the next fruit, and slots 3 and 4 are hidden. On a full tree the progress slot is
        // skipped.
        for (int i = 0; i < fruitUIs.Count; i++)
        {
            if (i < numberOfFruitOnTree)
            {
                fruitUIs[i].gameObject.SetActive(true);
                fruitUIs[i].UpdateUI(true);
            }
            else if(i == numberOfFruitOnTree && !m_Tree.IsTreeFull())
            {
                fruitUIs[i].gameObject.SetActive(true);
                fruitUIs[i].UpdateUI(m_Tree);
            }
            else if(i >= numberOfFruitOnTree)
            {
                fruitUIs[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnInstaGrow(FruitTree targetTree)
    {
        if (m_Tree != null && targetTree == m_Tree)
        {
            // The effect plays on the slot at the last filled index, which is the newest fruit
            // after InstaGrow added one.
            fruitUIs[m_Tree.GetNumberOfFruitOnTree() - 1].PlayInstaGrowEffect();
        }
    }

    public Transform GetTreeTransform()
    {
        return treeRoot;
    }

    public void BeginTreeInteraction(Vector2 initialTouchScreenPosition)
    {
        this.initialTouchScreenPos = initialTouchScreenPosition;
        isTreeBeingPulled = true;
    }

    public void EndTreeInteraction()
    {
        if (isTreeBeingPulled)
        {
            // If we were still pulling the tree down, cancel it!
            isTreeBeingPulled = false;
        }
        else
        {
            // If we had let go of the tree and executed that animation, perform the pick fruit behavior!
            PickFruit();
        }
    }

    void TreePullUpdate()
    {
        Vector2 currentTouch = InputHandler.GetTouchPosition();

        // Once the touch has covered the snap distance, the pull ends for this drag. Clearing the
        // flag switches Update to snap-back and makes the later EndTreeInteraction pick fruit.
        if (CheckTouchDistanceForTreeSnap(currentTouch))
        {
            isTreeBeingPulled = false;
            PlayTreeBreakFromFruitEffect();
            return;
        }

        Vector2 initialDifferenceFromTreeCentre = initialTouchScreenPos - (Vector2)cam.WorldToScreenPoint(treeRoot.transform.position);
        Vector2 currentDifferenceFromTreeCentre = currentTouch - (Vector2)cam.WorldToScreenPoint(treeRoot.transform.position);

        // Vertical stretch from the pull distance
        float currentYScale = Mathf.Abs(currentDifferenceFromTreeCentre.y / initialDifferenceFromTreeCentre.y);

        // Calculate angle between the start and current pull.
        float angle = Vector2.Angle(initialDifferenceFromTreeCentre, currentDifferenceFromTreeCentre);
        // Vector2.Angle is unsigned from 0 to 180, so it is clamped to 20 here and gets its sign
        // from the horizontal direction below.
        int maxTreeSwayAngle = 20;
        if (Mathf.Abs(angle) > maxTreeSwayAngle)
        {
            angle = maxTreeSwayAngle;
        }

        // Reset and force lower and upper bound on tree scaling.
        float lowerBoundScaling = 0.7f;
        // If the touch started 100 px below the tree centre and is now 120 px below, the scale is
        // 1.2 and stays as is; at 150 px below it would be 1.5 and clamp to 1.3.
        float upperBoundScaling = 1.3f;
        if(currentYScale < lowerBoundScaling)
        {
            currentYScale = lowerBoundScaling;
        }
        else if (currentYScale > upperBoundScaling)
        {
            currentYScale = upperBoundScaling;
        }

        // Sway the other way when pulling to the right.
        if ((currentTouch - initialTouchScreenPos).x > 0)
        {
            // Pulling to the right gives a negative Z tilt.
            angle *= -1;
        }

        // The angle is stored so that snap-back springs from wherever the pull left the tree.
        currentZRotation = angle;

        // Set the scale and rotation of the tree accordingly.
        treeRoot.eulerAngles = new Vector3(treeRoot.eulerAngles.x, treeRoot.eulerAngles.y, currentZRotation);
        // Only the y scale changes, relative to the rest scale, while x and z keep their current
        // values.
        treeRoot.localScale = new Vector3(treeRoot.localScale.x, initialTreeModelScale.y * currentYScale, treeRoot.localScale.z);
    }

    void PickFruit()
    {
        OrchardMenu orchardMenu = UIHandler.GetOrchardMenu();
        if(orchardMenu == null)
        {
            Debug.LogError("Could not find the OrchardMenu!", gameObject);
            return;
        }

        // The haptic fires before picking, even if the orchard menu returns no fruit.
        HapticsHandler.Vibrate(HapticsHandler.VibrateType.Success);

        // The flow continues to the picked-fruit menus only when a fruit is actually returned.
        Fruit currentFruit = orchardMenu.PickFruit();
        if (currentFruit != null)
        {
            orchardMenu.ContinueToFruitPickedMenus(currentFruit);
        }
    }

    void PlayTreeBreakFromFruitEffect()
    {
        // The effect is created lazily, once, and then reused; its particles take random colours
        // between the tree's two leaf colours.
        if(treeBreakFromFruitEffect == null)
        {
            if (treeBreakFromFruitEffectPrefab)
            {
                treeBreakFromFruitEffect = Instantiate(treeBreakFromFruitEffectPrefab);

                ParticleSystem.MainModule main = treeBreakFromFruitEffect.main;
                main.startColor = new ParticleSystem.MinMaxGradient(m_Tree.GetDefinition().GetTreeLeafColor(),
                    m_Tree.GetDefinition().GetTreeSecondaryLeafColor())
                { mode = ParticleSystemGradientMode.TwoColors };
            }
        }

        if (treeBreakFromFruitEffect)
        {
            TreeLayoutItem3DFruit currentFruit = null;
            // The effect and sound are placed at the fruit currently being dragged, and nothing
            // plays if no fruit is in a drag.
            for (int i = 0; i < fruitUIs.Count; i++)
            {
                if (fruitUIs[i].GetIsInDrag())
                {
                    currentFruit = fruitUIs[i];
                    break;
                }
            }

            if (currentFruit)
            {
                treeBreakFromFruitEffect.transform.position = currentFruit.transform.position;
                treeBreakFromFruitEffect.Play();
                AudioManager.PlaySound(fruitBreakFromTreeSound);
            }
        }
    }

    void TreeSnapBackUpdate()
    {
        treeRoot.localScale = Vector3.Lerp(treeRoot.localScale, initialTreeModelScale, snapBackScaleLerpSpeed * Time.unscaledDeltaTime);
        // This is a damped spring toward zero degrees. If the tree is released at 20°, the
        // velocity goes from 0 to -40 in one frame, and at 60 fps the angle drops to about 19.3°.
        // The damping then drains the swing over later frames.
        rotationalVelocity += (-currentZRotation * snapBackSpringyness - rotationalVelocity * snapBackDamping);
        currentZRotation += rotationalVelocity * Time.unscaledDeltaTime;
        treeRoot.eulerAngles = new Vector3(treeRoot.eulerAngles.x, treeRoot.eulerAngles.y, currentZRotation);
    }

    bool CheckTouchDistanceForTreeSnap(Vector2 currentTouch)
    {
        Vector2 touchDifferenceFromStart = currentTouch - initialTouchScreenPos;
        // Normalising each axis makes the threshold relative to the screen. On a 1080x1920 screen,
        // a purely vertical 240 px pull gives 0.125 and snaps, while 200 px gives about 0.104 and
        // does not.
        touchDifferenceFromStart.x /= Screen.width;
        touchDifferenceFromStart.y /= Screen.height;
        if (touchDifferenceFromStart.magnitude >= NORMAILIZED_TREE_SNAP_DISTANCE)
        {
            return true;
        }

        return false;
    }

    public void MoveLeft(int slots)
    {
        // Unlike the card, this item forwards the move to nothing else; it only shifts its own
        // local position.
        moveTarget += new Vector3(-slotMovementAmount * slots, 0, 0);
        moveLayout = true;
    }

    public void MoveRight(int slots)
    {
        moveTarget += new Vector3(slotMovementAmount * slots, 0, 0);
        moveLayout = true;
    }
}
