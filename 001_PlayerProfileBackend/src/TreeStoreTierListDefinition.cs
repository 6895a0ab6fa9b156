/*
 * Asset holding the ordered list of store tiers; the getter returns a copy, so the serialized list
 * cannot be altered through it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Definition Objects/Tree Store Tier List Definition")]
public class TreeStoreTierListDefinition : ScriptableObject
{
    [SerializeField] private List<TreeStoreTierDefinition> treeStoreTierList = new List<TreeStoreTierDefinition>();

    public List<TreeStoreTierDefinition> GetListOfTreeStoreTiers()
    {
        return new List<TreeStoreTierDefinition>(treeStoreTierList);
    }
}
