/*
 * Each frame, runs JointUpdate then JointFixedUpdate on every JointHinge below this object in
 * ascending updateIndex; joints sharing an index run in child order, and a skipped index costs one
 * empty pass.
 */
using UnityEngine;

public class JointUpdater : MonoBehaviour {
	
	JointHinge[] childJoints;
	
	void OnEnable () {
		childJoints = GetComponentsInChildren<JointHinge>();
	}
	
	void Update () {
		int orderIndex = 0;
		int jointsToUpdate = childJoints.Length;
		while(jointsToUpdate > 0) {
			for(int i = 0; i < childJoints.Length; i++) {
				if(childJoints[i].updateIndex == orderIndex) {
					childJoints[i].JointUpdate();
					childJoints[i].JointFixedUpdate();
					jointsToUpdate--;
				}
				if(jointsToUpdate == 0) {
					break;
				}
			}
			orderIndex++;
		}
	}
}
