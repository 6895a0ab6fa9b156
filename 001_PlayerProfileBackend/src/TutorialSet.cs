/*
 * Asset grouping the prefabs for the introduction, tree picking, market intro and market boosting
 * tutorials, each returned by its own getter.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Definition Objects/Tutorial Set")]
public class TutorialSet : ScriptableObject
{
    [SerializeField] private TutorialIntroduction introduction;
    [SerializeField] private TutorialTreePicking treePicking;
    [SerializeField] private Tutorial marketIntro;
    [SerializeField] private Tutorial marketBoosting;

    public TutorialIntroduction GetIntroductionPrefab() { return introduction; }
    public TutorialTreePicking GetTreePickingPrefab() { return treePicking; }
    public Tutorial GetMarketIntroPrefab() { return marketIntro; }
    public Tutorial GetMarketBoostingPrefab() { return marketBoosting; }
}
