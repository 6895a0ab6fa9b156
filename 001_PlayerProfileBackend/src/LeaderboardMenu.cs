/*
 * A menu with no overrides, so opening, closing and back all use Menu's base behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LeaderboardMenu : Menu {
}
