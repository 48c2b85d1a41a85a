/*
 * Pulses the flasher image white, its alpha going from 0.3 to 1.3 and back once a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHelpFlasher : MonoBehaviour {

	public Image flasher;

	void Update () {
		if(flasher != null) flasher.color = new Color(1, 1, 1, Mathf.PingPong(Time.time * 2.0f, 1.0f) + 0.3f);
	}
}
