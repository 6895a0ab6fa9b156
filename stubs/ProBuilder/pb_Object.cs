// Stand-in for ProBuilder's pb_Object: the marker component of an editable mesh; it holds nothing the scripts read.
using UnityEngine;

public class pb_Object : MonoBehaviour
{
}
