/*
 * Empty marker attribute that Unity property drawers can target.
 */
using UnityEngine;

namespace SubjectNerd.Utilities {
	public class EditScriptableAttribute : PropertyAttribute
	{
		public EditScriptableAttribute() {

		}
	}
}
