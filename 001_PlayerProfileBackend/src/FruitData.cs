/*
 * Declares fruit rarity tiers, valued 0 for Common up to 3 for Legendary, and the 21 fruit kinds.
 */
using UnityEngine;

public enum FruitRarity
{
    Common,
    Rare,
    Epic,
    Legendary
}

public enum FruitTypes
{
    Apple,
    Avocado,
    Banana,
    Grapes,
    Watermelon,
    Orange,
    Strawberry,
    Pineapple,
    Kiwi,
    Pomegranate,
    Blueberry,
    Mango,
    Lemon,
    Cherry,
    Peach,
    Coconut, 
    Tomato,
    Dragonfruit,
    Durian,
    Rambutan,
    Alien
}
