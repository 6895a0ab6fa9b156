using UnityEngine;

public class ForegroundControl : MonoBehaviour {

	Material foregroundMat;

	// Use this for initialization
	void Start () {

		foregroundMat = GetComponent<PostProcessExample>().PostProcessMat;

	}
	
	// Update is called once per frame
	void Update () {
		// Yaw in degrees, 0 to 360, sent to the shader every frame.
		float r = transform.eulerAngles.y;
		foregroundMat.SetFloat("_CurrentRot", r);
	}


}
