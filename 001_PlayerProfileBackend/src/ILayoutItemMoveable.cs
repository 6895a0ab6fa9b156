/*
 * Contract for layout items shifted left or right by a slot count.
 */
using UnityEngine;

public interface ILayoutItemMoveable
{
	void MoveLeft (int slots);
	void MoveRight (int slots);
}
