/*
 * Plays the recorder's snapshots as a looping preview, one frame every 0.05 s. Enabling restarts
 * it from frame 0, and disabling clears the texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPreviewGIF : MonoBehaviour {

	public RawImage preview;
	float nextTick = 0, waitPerFrame = 0.05f;
	int index = 0;

	void OnEnable () {
		index = 0;
		nextTick = Time.time + waitPerFrame;
	}
	
	void OnDisable () {
		preview.texture = null;
	}

	void Update () {
		if(nextTick > Time.time) return;
		if(LM.inst.recorder2.snapshots.Count > 0 && LM.inst.recorder2.snapshots[index] != null) {
			preview.texture = LM.inst.recorder2.snapshots[index];
			index++;
			// Wraps to frame 0 after the last snapshot.
			if(index == LM.inst.recorder2.snapshots.Count) index = 0;
			nextTick = Time.time + waitPerFrame;
		}
	}
}
